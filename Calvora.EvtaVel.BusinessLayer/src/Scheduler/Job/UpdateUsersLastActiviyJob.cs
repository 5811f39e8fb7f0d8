/*
 * Quartz job that drains user ids from a static queue filled elsewhere. It sets LastActivity for
 * all those users to one UTC timestamp with a single bulk ExecuteUpdateAsync, without loading the
 * entities.
 */
using Calvora.Common;
using Calvora.Common.Logging;
using Calvora.DAL.Entities;
using System.Linq;
using Quartz;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;
using Microsoft.EntityFrameworkCore;

namespace Calvora.EvtaVel.BusinessLayer.Scheduler.Job;

[DisallowConcurrentExecution]
public class UpdateUsersLastActiviyJob : BaseJob
{
    /// <summary>
    /// Static, so ids queued from anywhere in the process are picked up by the next run of any job
    /// instance.
    /// </summary>
    public static readonly ConcurrentQueue<long> Queue = new();
    public UpdateUsersLastActiviyJob(ISessionProvider sessionProvider, ICalvoraLogger logger = null) : base(sessionProvider, logger)
    {
    }

    protected override async Task _Execute(IJobExecutionContext context, ISession scope)
    {
        // Takes out every id currently queued; the same id queued twice still updates its row only
        // once through Contains.
        List<long> users = [];
        while (Queue.TryDequeue(out long user)) users.Add(user);

        // An empty queue ends the run without a database call.
        if (!users.Any()) return;

        var dataContext = scope.GetService<IxraNix>();

        // One timestamp is shared by every user in the batch.
        var now = DateTimeOffset.UtcNow;
        await dataContext.Iusers.Where(u => users.Contains(u.Id)).ExecuteUpdateAsync(u => u.SetProperty(p => p.LastActivity, now)).ConfigureAwait(false);
    }
    public override string ToString()
    {
        return GetType().Name;
    }
}

public class UpdateUsersLastActiviyJobDefinition : BaseJobDefinition<UpdateUsersLastActiviyJob>
{
}
