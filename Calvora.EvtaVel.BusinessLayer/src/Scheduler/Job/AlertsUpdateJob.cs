/*
 * Quartz job that refreshes the alerts manager's cache using a data context and mapper taken from
 * the per-run session that BaseJob opens; the definition class at the end schedules it.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Alerts;
using Calvora.DAL.Entities;
using Quartz;
using System;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Scheduler.Job
{
    /// <summary>
    /// Quartz will not run two instances of this job detail at the same time.
    /// </summary>
    [DisallowConcurrentExecution]
    public class AlertsUpdateJob : BaseJob
    {
        public AlertsUpdateJob(ISessionProvider sessionProvider, ICalvoraLogger logger = null) : base(sessionProvider, logger)
        {
        }

        protected async override Task _Execute(IJobExecutionContext context, ISession scope)
        {
            // A missing service yields null through "as"; the resulting exception is caught and
            // logged by BaseJob.Execute.
            var alertManager = scope.GetService(typeof(AlertsManager)) as AlertsManager;
            var dataContext = scope.GetService(typeof(IxraNix)) as IxraNix;
            var mapper = scope.GetService(typeof(IMapper)) as IMapper;
            await alertManager.RefreshCacheAsync(dataContext, mapper).ConfigureAwait(false);
        }

        public override string ToString() => this.GetType().Name ?? "";
    }

    public class AlertsUpdateJobDefinition : BaseJobDefinition<AlertsUpdateJob>
    {
    }
}
