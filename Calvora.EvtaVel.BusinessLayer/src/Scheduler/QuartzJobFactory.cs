/*
 * Quartz job factory that resolves each job instance from the dependency injection container by
 * the job detail's type.
 */
using Microsoft.Extensions.DependencyInjection;
using Quartz;
using Quartz.Spi;
using System;

namespace Calvora.EvtaVel.BusinessLayer.Scheduler
{
    public class QuartzJobFactory : IJobFactory
    {
        private readonly IServiceProvider serviceProvider;

        public QuartzJobFactory(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        public IJob NewJob(TriggerFiredBundle bundle, IScheduler scheduler)
        {
            // GetRequiredService throws when the type is not registered.
            return serviceProvider.GetRequiredService(bundle.JobDetail.JobType) as IJob;
        }

        /// <summary>
        /// Nothing is released here when Quartz hands a job back.
        /// </summary>
        public void ReturnJob(IJob job) { }
    }
}
