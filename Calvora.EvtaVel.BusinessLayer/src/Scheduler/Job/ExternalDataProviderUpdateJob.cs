/*
 * Quartz job that rebuilds ExternalUpdateInfo from JSON job data and runs
 * ExternalDataProvider.UpdateAsync with the job's cancellation token. The definition writes that
 * JSON under the same key. For the whole run the job holds the slave side of
 * CleanUselessFilesJob.Lock and releases it in finally, even when the update throws or is
 * cancelled.
 */
using Calvora.Common;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Data.External;
using Quartz;
using Microsoft.Extensions.DependencyInjection;
using System.Threading.Tasks;
using Calvora.EvtaVel.Data;
using Newtonsoft.Json;

namespace Calvora.EvtaVel.BusinessLayer.Scheduler.Job;

[DisallowConcurrentExecution]
public class ExternalDataProviderUpdateJob : BaseJob
{
    /// <summary>
    /// Shared key: the definition writes the JSON here and the job reads it back.
    /// </summary>
    public const string EXTERNAL_UPDATE_INFO_KEY = "ExternalUpdateInfo";

    private ExternalUpdateInfo ExternalUpdateInfo { get; set; }

    public ExternalDataProviderUpdateJob(ISessionProvider sessionProvider, ICalvoraLogger logger = null) : base(sessionProvider, logger)
    {
    }

    protected override async Task _Execute(IJobExecutionContext context, ISession scope)
    {
        await CleanUselessFilesJob.Lock.EnterSlaveLockAsync().ConfigureAwait(false);
        try
        {
            // Runs inside the lock, so a missing or malformed entry still releases the lock.
            ExternalUpdateInfo = JsonConvert.DeserializeObject<ExternalUpdateInfo>(context.MergedJobDataMap.GetString(EXTERNAL_UPDATE_INFO_KEY));
            using (scope)
            {
                var externalDataProvider = scope.GetService<ExternalDataProvider>();

                var dataSettings = ExternalUpdateInfo.TransposeInExternalDataSettings();
                await externalDataProvider.UpdateAsync(dataSettings, context.CancellationToken).ConfigureAwait(false);
            }
        }
        finally
        {
            CleanUselessFilesJob.Lock.ExitSlaveLock();
        }
    }

    public override string ToString()
    {
        // Before execution ExternalUpdateInfo is null, giving "ExternalDataProviderUpdateJob-".
        return GetType().Name + "-" + ExternalUpdateInfo?.ToString();
    }
}

public class ExternalDataProviderUpdateJobDefinition : BaseJobDefinition<ExternalDataProviderUpdateJob>
{
    private ExternalUpdateInfo ExternalUpdateInfo { get; set; }
    public ExternalDataProviderUpdateJobDefinition(ExternalUpdateInfo externalUpdateInfo)
    {
        ExternalUpdateInfo = externalUpdateInfo;
        // The info is stored as a JSON string, and the job deserializes it back on execution.
        JobValues = new Dictionary<string, object>()
        {
            {
                ExternalDataProviderUpdateJob.EXTERNAL_UPDATE_INFO_KEY, JsonConvert.SerializeObject(externalUpdateInfo)
            }
        };
    }
    public override string ToString()
    {
        return base.ToString() + "-" + ExternalUpdateInfo?.ToString();
    }
}
