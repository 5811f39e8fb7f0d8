/*
 * Defines a scheduled Quartz job that takes the update manager from the job's session scope and
 * runs it. If the manager cannot be resolved, the job logs a start failure. Any exception thrown
 * during the run is logged with the job name instead of being rethrown. Either way, Quartz sees
 * the job finish normally.
 */
using System;
using System.Threading.Tasks;
using Calvora.Common;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Scheduler.Job;
using Calvora.EvtaVel.Iclient.Common;
using Calvora.EvtaVel.Iclient.Common.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Quartz;

namespace Calvora.EvtaVel.Iclient.Core.Jobs;

public class RunEntityUpdateQueueJobDefinition : BaseJobDefinition<RunEntityUpdateQueueJob>
{
    public override string ToString()
    {
        // Returns an empty string when the base returns null.
        return base.ToString() ?? "";
    }
}

public class RunEntityUpdateQueueJob : BaseJob
{
    public RunEntityUpdateQueueJob(ISessionProvider sessionProvider, ICalvoraLogger logger = null) : base(sessionProvider, logger)
    {
    }

    protected override async Task _Execute(IJobExecutionContext context, ISession scope)
    {
        try
        {

            var updateManager = scope.GetService<IUpdateManager>();
            // If IUpdateManager is not registered, the job stops here without running anything.
            if (updateManager == null)
            {
                logger?.LogCode(LogCode.Iclient_FailedStartJob, ("JobName", nameof(RunEntityUpdateQueueJob)));
                return;
            }
            await updateManager.RunAsync().ConfigureAwait(false);
        }
        catch (Exception e)
        {
            
            logger?.LogCode(LogCode.Iclient_JobError, e, ("JobName", nameof(RunEntityUpdateQueueJob)));
        }
    }
}
