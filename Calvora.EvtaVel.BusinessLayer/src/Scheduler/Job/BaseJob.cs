/*
 * Base for Quartz jobs: Execute opens a session per run, hands it to the subclass's _Execute and
 * disposes it afterwards. JobExecutionException is rethrown to Quartz, while any other exception
 * is logged and swallowed, so the scheduler sees that run as completed.
 */
using Calvora.Common;
using Calvora.Common.Logging;
using Microsoft.Extensions.Logging;
using Quartz;
using System;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Scheduler.Job
{
    public abstract class BaseJob : IJob
    {
        protected ISessionProvider sessionProvider;
        protected ICalvoraLogger logger;

        public BaseJob(ISessionProvider sessionProvider, ICalvoraLogger logger = null)
        {
            this.sessionProvider = sessionProvider;
            this.logger = logger;
        }

        public async Task Execute(IJobExecutionContext context)
        {
            try
            {
                // Each run gets its own session, disposed even when _Execute throws.
                using (var scope = sessionProvider.StartSession())
                {
                    await _Execute(context, scope).ConfigureAwait(false);
                }
            }
            catch (JobExecutionException)
            {
                // Rethrown unchanged so Quartz can act on its instructions.
                throw;
            }
            catch (Exception ex)
            {
                // A logger that is already disposed is ignored, so logging cannot raise a second
                // exception.
                try
                {
                    logger?.Log(LogLevel.Error, ex, "An exception occured while running job {0}", ToString());
                }
                catch (ObjectDisposedException) { }
            }
        }

        protected abstract Task _Execute(IJobExecutionContext context, ISession scope);

        protected virtual void OnFail()
        {

        }

        public override string ToString() => this.GetType().Name;
    }
}
