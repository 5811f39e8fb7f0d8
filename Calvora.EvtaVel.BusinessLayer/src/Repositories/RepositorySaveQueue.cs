/*
 * Collects entities handed to Add and saves them in the background, one batch at a time, through a
 * repository resolved for each batch. The constructor starts one loop that drains the shared
 * concurrent queue into batches and starts a save task per batch. It throttles itself with a
 * counter of free save slots that each batch takes and gives back when it ends. Subclasses supply
 * the session through GetSession and may hook in before and after each save. A failed batch is
 * logged and put back on the queue for a later pass, and disposing signals the loop to stop.
 */
using Calvora.Common;
using Calvora.Common.DataHandler;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public abstract class RepositorySaveQueue<EntityType> : IDisposable where EntityType : IBaseEntity
    {
        private ConcurrentQueue<EntityType> queue = new ConcurrentQueue<EntityType>();

        private CancellationTokenSource cancellationToken = new CancellationTokenSource();

        private Task runningTask;
        /// <summary>
        /// Count of free save slots. The loop decrements it for each batch it starts, and
        /// _SaveEntities increments it when that batch ends, so at most the constructor's limit (10
        /// by default) of batches run at once.
        /// </summary>
        private int concurrentSaveLimit;
        private readonly ILogger logger;

        public RepositorySaveQueue(ILogger logger, int concurrentSaveLimit = 10, int elementPerSaveLimit = 500)
        {
            this.concurrentSaveLimit = concurrentSaveLimit;
            this.logger = logger;
            runningTask = Task.Run(async () =>
            {
                List<Task> tasks = new List<Task>();
                while (!cancellationToken.IsCancellationRequested)
                {
                    // The loop sleeps ten seconds unless a batch was started and the queue still
                    // holds items. With the default limit of 500 and 1200 queued items, batches of
                    // 500 and 500 start back to back, the third takes 200 and empties the queue,
                    // and then the loop sleeps. It also sleeps when no slot is free or nothing is
                    // queued.
                    var waitNow = true;
                    if (this.concurrentSaveLimit > 0)
                    {
                        List<EntityType> entities = new List<EntityType>();
                        var elementsLeftToCopy = elementPerSaveLimit;
                        while (elementsLeftToCopy > 0 && queue.TryDequeue(out var entity))
                        {
                            elementsLeftToCopy--;
                            entities.Add(entity);
                        }
                        if (entities.Count > 0)
                        {
                            waitNow = !queue.TryPeek(out _);
                            Interlocked.Decrement(ref this.concurrentSaveLimit);
                            tasks.Add(Task.Run(async () =>
                            {

                                await _SaveEntities(entities).ConfigureAwait(false);
                            }));
                        }
                    }
                    if (waitNow)
                    {
                        await Task.Delay(10 * 1000).ConfigureAwait(false);
                    }
                    // Finished tasks are dropped, so the list holds only saves still running, and
                    // these are awaited once cancellation ends the loop.
                    tasks.RemoveAll(t => t.IsCompleted);
                }
                await Task.WhenAll(tasks).ConfigureAwait(false);
            });
        }

        public void Add(EntityType entity)
        {
            queue.Enqueue(entity);
        }

        private async Task _SaveEntities(ICollection<EntityType> entities)
        {
            try
            {
                await this.SaveEntities(entities).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to save queue of {0}", typeof(EntityType).FullName);
                // The batch passed in is re-enqueued, not the collection BeforeSave returned, so a
                // retry goes through BeforeSave again.
                foreach (var entity in entities)
                {
                    Add(entity);
                }
            }
            finally
            {
                Interlocked.Increment(ref concurrentSaveLimit);
            }
        }

        protected virtual async Task SaveEntities(ICollection<EntityType> entities)
        {
            using (var session = GetSession())
            {
                entities = await BeforeSave(session, entities).ConfigureAwait(false);
                var repositoryProvider = session.GetService(typeof(IRepositoryProvider)) as IRepositoryProvider;
                // The repository is looked up by the entity type from the session's own provider,
                // so every save in the batch uses that session's context.
                var repo = repositoryProvider.GetRepository(typeof(EntityType));

                repo.BeginBatch();
                foreach (var entity in entities)
                {
                    await repo.PersistAsync(entity).ConfigureAwait(false);
                }
                await repo.EndBatch().ConfigureAwait(false);
            }
            await AfterSave(entities).ConfigureAwait(false);
        }

        protected virtual Task AfterSave(ICollection<EntityType> entities)
        {
            return Task.CompletedTask;
        }

        protected virtual Task<ICollection<EntityType>> BeforeSave(ISession session, ICollection<EntityType> entities)
        {
            return Task.FromResult(entities); ;
        }

        protected abstract ISession GetSession();

        #region IDisposable Support

        private bool disposedValue;
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    cancellationToken.Cancel();
                    runningTask = null;
                }

                disposedValue = true;
            }
        }

        void IDisposable.Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
