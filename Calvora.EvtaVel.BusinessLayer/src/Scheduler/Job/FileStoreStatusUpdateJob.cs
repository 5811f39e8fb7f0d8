/*
 * Quartz job that refreshes file store container status by grouping containers by
 * CommonIdentifier. Only the first container of each group has its status updated.
 */
using Calvora.Common;
using Calvora.Common.Logging;
using Calvora.ServerFileStore;
using Quartz;
using Microsoft.Extensions.DependencyInjection;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Scheduler.Job;

[DisallowConcurrentExecution]
public class FileStoreStatusUpdateJob : BaseJob
{
    public FileStoreStatusUpdateJob(ISessionProvider sessionProvider, ICalvoraLogger logger = null) : base(sessionProvider, logger)
    {
    }
    protected override async Task _Execute(IJobExecutionContext context, ISession scope)
    {
        var fileStoreManager = scope.GetService<IFileStoreManager>();
        // Containers that share a CommonIdentifier form one group, so three containers with the
        // same identifier cause a single update call.
        var allContainers = fileStoreManager.GetContainers().GroupBy(c => c.CommonIdentifier);
        foreach (var containers in allContainers)
        {
            await containers.First().UpdateContainerStatusAsync().ConfigureAwait(false);
        }
    }
    public override string ToString()
    {
        return GetType().Name;
    }
}

public class FileStoreStatusUpdateJobDefinition : BaseJobDefinition<FileStoreStatusUpdateJob>
{
}
