/*
 * Keeps a queue of entity change notices for this player and applies them to the local
 * repositories. StartAsync restores the last applied update time from a LastUpdate.txt file in the
 * "Database" file store container, subscribes to connection state changes and registers a
 * recurring scheduler job. When the connection comes up, CheckForUpdateAsync asks the signals
 * client for changes since that time and hands them to Add, which queues them and starts
 * ProcessUpdateQueueAsync. Processing fetches each entity, persists it with its related entities,
 * queues file downloads, notifies listeners and moves the stored time forward. UpdateLock makes
 * checking and processing take turns, and failed updates go back into the queue for a later run.
 */
using AutoMapper;
using Calvora.Api.Client;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Logging;
using Calvora.Common.Scheduler;
using Calvora.EvtaVel.BusinessLayer;
using Calvora.EvtaVel.Files;
using Calvora.EvtaVel.Iclient.Common;
using Calvora.EvtaVel.Iclient.Core.Jobs;
using Calvora.EvtaVel.Iclient.Core.Repositories;
using Calvora.ServerFileStore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Quartz;
using IScheduler = Calvora.Common.Scheduler.IScheduler;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iclient.Core
{
    /// <summary>
    /// The queue does nothing connection-driven until StartAsync has run: that call stores the
    /// connection manager, hooks its event and registers the job, and only then sets Ready.
    /// </summary>
    internal class EntityUpdateQueue : Calvora.EvtaVel.Iclient.Common.IUpdateManager, IDisposable
    {
        /// <summary>
        /// Treats two updates as the same entity when Name and Identifier match, ignoring
        /// timestamps and parent data; used to collapse duplicates in GetList and to skip already
        /// handled entities in ProcessUpdateQueueAsync.
        /// </summary>
        class EntityUpdateComparer : IEqualityComparer<SimpleEntityUpdate>
        {
            public bool Equals(SimpleEntityUpdate x, SimpleEntityUpdate y)
            {
                if (ReferenceEquals(x, y)) return true;
                if (x == null || y == null) return false;
                // Identifier is compared with its own Equals, so two identifiers only match when
                // that Equals says so, for example two equal boxed values of the same type.
                return x.Name == y.Name && x.Identifier.Equals(y.Identifier);
            }

            public int GetHashCode(SimpleEntityUpdate obj)
            {
                if (obj == null) return 0;
                // XOR of both hashes keeps equal Name/Identifier pairs in the same bucket, as
                // Distinct needs for Equals to be consulted.
                return obj.Name.GetHashCode() ^ obj.Identifier.GetHashCode();
            }
        }

        #region [ Fields ]

        private EntityUpdateComparer _EntityUpdateComparerInstance;
        /// <summary>
        /// Lazily creates a single comparer that is reused by every GetList call and every loop
        /// step in ProcessUpdateQueueAsync.
        /// </summary>
        private EntityUpdateComparer EntityUpdateComparerInstance
        {
            get
            {
                if (_EntityUpdateComparerInstance == null)
                {
                    _EntityUpdateComparerInstance = new EntityUpdateComparer();
                }
                return _EntityUpdateComparerInstance;
            }
        }

        /// <summary>
        /// Set to true at the end of StartAsync, after the last update time is loaded and the job
        /// is registered.
        /// </summary>
        public bool Ready { get; private set; } = false;

        private IConnectionManager _connectionManger;

        private ICalvoraLogger _logger;
        private IFileStoreContainer _dataContainer;
        private IFileStoreManager _fileStoreManager;

        /// <summary>
        /// Pending updates; every read and write goes through lock (_List), because Add is called
        /// from the check task, the processing loop and outside callers.
        /// </summary>
        private List<SimpleEntityUpdate> _List = new List<SimpleEntityUpdate>();
        /// <summary>
        /// One permit, so a server check and a queue run never overlap and two queue runs never
        /// overlap; each holder releases it in a finally block.
        /// </summary>
        private SemaphoreSlim UpdateLock = new SemaphoreSlim(1, 1);

        private IScheduler _Scheduler;
        /// <summary>
        /// Key returned by the scheduler in StartAsync; Dispose uses it to unregister the job and
        /// skips that step while it is empty.
        /// </summary>
        private string _JobKey;

        #endregion [ Fields ]

        #region [ DateTimeOffset ]

        private const string DateTimeFileName = "LastUpdate.txt";
        /// <summary>
        /// UTC moment up to which updates are known to be applied; null means no value has been
        /// read or set, and CheckForUpdateAsync then does not contact the server.
        /// </summary>
        private DateTimeOffset? LastUpdateTime = null;

        #endregion [ DateTimeOffset ]

        #region [ Sheduler ]

        /// <summary>
        /// Seconds between scheduled runs: 15 * 60 = 900, so the job first fires 15 minutes after
        /// StartAsync and then every 15 minutes.
        /// </summary>
        private const int ScheduledUpdate = 15 * 60;

        #endregion [ Sheduler ]

        #region [ Events ]

        public event EventHandler<OnExceptionEventArgs> OnException;

        #endregion [ Events ]

        #region [ Constructor ]

        public EntityUpdateQueue(IFileStoreManager fileStoreManager, IScheduler scheduler, ICalvoraLogger logger = null)
        {
            _logger = logger;
            _fileStoreManager = fileStoreManager;
            _Scheduler = scheduler;
        }

        #endregion [ Constructor ]

        /// <summary>
        /// Raises OnException so a subscriber can set ShouldThrow, ShouldRetry and WaitBeforeRetry,
        /// then either throws EntitiesCrawlerException wrapping the original or waits
        /// WaitBeforeRetry before the caller loops again.
        /// </summary>
        protected virtual async Task<OnExceptionEventArgs> OnExceptionHandler(Exception exception, int currentRetry)
        {
            OnExceptionEventArgs e = new OnExceptionEventArgs(exception, currentRetry);

            OnException?.Invoke(this, e);

            // Retrying needs ShouldRetry set and ShouldThrow clear; any other combination ends the
            // check with the wrapped exception.
            if (e.ShouldThrow || !e.ShouldRetry)
            {
                throw new Calvora.Common.DataHandler.EntitiesCrawlerException("Failed to get new updates", exception);
            }
            else if (e.ShouldRetry)
            {
                await Task.Delay(e.WaitBeforeRetry).ConfigureAwait(false);
            }
            return e;
        }

        /// <summary>
        /// Resolves the "Database" container on first use and keeps it, so the read and write of
        /// LastUpdate.txt share one instance.
        /// </summary>
        private async Task<IFileStoreContainer> GetDataContainer()
        {
            if (_dataContainer == null)
                _dataContainer = await _fileStoreManager.GetContainerByName("Database").ConfigureAwait(false);
            return _dataContainer;
        }

        /// <summary>
        /// Loads the saved update time, retrying every 30 seconds (3 * 1000 * 10 ms) until the read
        /// succeeds, then wires up the connection and the scheduled job.
        /// </summary>
        public async Task StartAsync(Calvora.EvtaVel.Iclient.Common.IConnectionManager connectionManager)
        {
            while (true)
            {
                try
                {
                    // A missing file is not an error: ReadLastConnectionTimeFromDiskAsync returns
                    // with LastUpdateTime still null and the loop ends.
                    if (!LastUpdateTime.HasValue)
                    {
                        await ReadLastConnectionTimeFromDiskAsync().ConfigureAwait(false);
                        _logger?.Log(LogLevel.Information, "Got last signal connection from disk");
                    }
                    break;
                }
                catch (Exception e)
                {
                    _logger?.Log(LogLevel.Error, e, "Failed to read last signal connection from disk");
                    await Task.Delay(3 * 1000 * 10).ConfigureAwait(false);
                }
            }

            _connectionManger = connectionManager;
            _connectionManger.ConnectionStateChanged += ConnectionStateChanged;
            // The job is registered only after the connection manager is stored, because
            // ProcessUpdateQueueAsync returns early while _connectionManger is null.
            _JobKey = _Scheduler.Register(new RunEntityUpdateQueueJobDefinition(), DateTime.Now.AddSeconds(ScheduledUpdate), TimeSpan.FromSeconds(ScheduledUpdate));
            Ready = true;
        }

        #region [ Update Check ]

        /// <summary>
        /// Verification time from the last finished server check; ProcessUpdateQueueAsync refuses
        /// to run until this is at least lastConnectionToSignal.
        /// </summary>
        private DateTimeOffset? lastCheckForUpdate = null;
        /// <summary>
        /// Local time of the latest Connected event; a check that started before it is repeated,
        /// and queue runs wait for a check newer than it.
        /// </summary>
        private DateTimeOffset? lastConnectionToSignal = null;

        private void ConnectionStateChanged(object sender, ConnectionStateEventArgs e)
        {
            if (e.ConnectionState == ConnectionState.Connected)
            {
                // Recorded before the check starts so that a check already in flight sees start <
                // lastConnectionToSignal and runs again.
                lastConnectionToSignal = DateTimeOffset.Now;
                StartCheckForUpdate();
            }
            else
            {
                Cancel();
            }
        }

        private void Cancel()
        {
        }

        private CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        private Task checkForUpdateTask = null;

        /// <summary>
        /// Starts at most one background check; a second call while the previous task is still
        /// running returns without doing anything.
        /// </summary>
        public void StartCheckForUpdate()
        {
            if (checkForUpdateTask != null && !checkForUpdateTask.IsCompleted) return;
            checkForUpdateTask = Task.Run(() => { return CheckForUpdateAsync(); });
        }

        /// <summary>
        /// Loops until one server check finishes, holding UpdateLock for each attempt so no queue
        /// run applies updates while the list of changes is fetched.
        /// </summary>
        internal async Task CheckForUpdateAsync()
        {
            try
            {
                int currentTry = 0;

                while (true)
                {
                    await UpdateLock.WaitAsync().ConfigureAwait(false);
                    try
                    {
                        // Cancellation comes from Dispose; returning here still releases the lock
                        // through the finally block below.
                        if (cancellationTokenSource.IsCancellationRequested) return;
                        // Without a known last update time there is no point to ask the server
                        // from, so the loop ends.
                        if (LastUpdateTime == null) break;
                        if (_connectionManger.ConnectionState != ConnectionState.Connected) break;

                        using (var scope = IclientCore.Container.CreateScope())
                        {
                            var signalsClient = scope.ServiceProvider.GetRequiredService<ISignalsClient>();
                            var start = DateTimeOffset.Now;

                            _logger?.Log(LogLevel.Information, "Checking for content updates");

                            // Asks for changes since LastUpdateTime, sent as UTC ticks.
                            var result = await signalsClient.GetEntityUpdatesListAsync(IclientCore.PlayerId, LastUpdateTime.Value.UtcTicks).ConfigureAwait(false);

                            // A reconnect happened while the request was in flight, so the result
                            // may miss changes; continue releases the lock in finally and repeats
                            // the request without counting a retry. Example: request starts at
                            // 10:00:00, reconnect at 10:00:02, the next pass starts after 10:00:02
                            // and is accepted.
                            if (start < lastConnectionToSignal)
                            {
                                _logger?.Log(LogLevel.Information, "Retrying check for content updates because the signal was reconnected");
                                continue;
                            }

                            if (cancellationTokenSource.IsCancellationRequested)
                            {
                                _logger?.Log(LogLevel.Information, "Cancelling check for content updates");
                                break;
                            }
                            _logger?.Log(LogLevel.Information, "Done checking for content updates");
                            // Storing the verification time is what lets ProcessUpdateQueueAsync
                            // run for the current connection.
                            lastCheckForUpdate = result.VerificationTime;

                            if (result.EntityUpdates.Count == 0)
                            {
                                // No Updates, Set the Last Update Time and do not invoke the event.
                                await SetLastUpdateTimeAsync(lastCheckForUpdate.Value).ConfigureAwait(false);
                            }
                            else
                            {
                                // The queued items are copies with the server fields mapped one to
                                // one; the queue run started by Add waits on UpdateLock until this
                                // check releases it.
                                Add(result.EntityUpdates.Select(e => new SimpleEntityUpdate()
                                {
                                    Name = e.Name,
                                    Identifier = e.Identifier,
                                    ParentName = e.ParentName,
                                    ParentIdentifier = e.ParentIdentifier,
                                    LastUpdateTicksSince2020 = e.LastUpdateTicksSince2020,
                                    Related = e.Related
                                }).ToList(), true);
                            }
                        }
                        // A finished check leaves the loop; only the reconnect case above and a
                        // retry from OnExceptionHandler repeat it.
                        break;
                    }
                    catch (Exception e)
                    {
                        // A 422 status from the API is the server asking for the local database to
                        // be cleaned, so the client requests exit instead of retrying.
                        if (((e as CalvoraApiException)?.StatusCode ?? -1) == 422)
                        {
                            _logger?.Log(LogLevel.Information, "Server has requested the local database to be cleaned");
                            await IclientCore.RequestExit(100);
                            break;
                        }
                        else
                        {
                            currentTry++;

                            // The retry delay runs while UpdateLock is still held, so queue runs
                            // wait too; if the handler throws, the lock is released and the task
                            // ends with that exception.
                            await OnExceptionHandler(e, currentTry).ConfigureAwait(false);
                        }
                    }
                    finally
                    {
                        UpdateLock.Release();
                    }
                }
            }
            finally
            {
                // Cleared whenever the check ends, so the next Connected event can start a fresh
                // check.
                checkForUpdateTask = null;
            }
        }
        #endregion [ Update Check ]

        #region [ Add ]

        /// <summary>
        /// Queues one update unless the list already holds an equal one, then optionally starts a
        /// queue run on the thread pool without awaiting it.
        /// </summary>
        public void Add(SimpleEntityUpdate entityUpdate, bool runUpdate = true)
        {

            lock (_List)
            {
                // Contains uses SimpleEntityUpdate's own equality, not EntityUpdateComparer, so
                // entries that differ only by timestamp can both be queued; GetList can collapse
                // them.
                if (!_List.Contains(entityUpdate))
                {
                    _List.Add(entityUpdate);
                }
            }
            if (runUpdate)
            {
                Task.Run(() => { return ProcessUpdateQueueAsync(); });
            }
        }

        /// <summary>
        /// Same as the single form for a batch, taking the list lock once for the whole batch and
        /// starting at most one queue run.
        /// </summary>
        public void Add(IEnumerable<SimpleEntityUpdate> entityUpdates, bool runUpdate = true)
        {
            lock (_List)
            {
                foreach (var entityUpdate in entityUpdates)
                {
                    if (!_List.Contains(entityUpdate))
                    {
                        _List.Add(entityUpdate);
                    }
                }
            }

            if (runUpdate)
            {
                Task.Run(() => { return ProcessUpdateQueueAsync(); });
            }
        }

        /// <summary>
        /// Returns a snapshot of the queue, optionally emptying it in the same lock so nothing
        /// added in between is lost or returned twice.
        /// </summary>
        public IEnumerable<SimpleEntityUpdate> GetList(bool filterDuplicates, bool clear = false)
        {
            List<SimpleEntityUpdate> list;
            lock (_List)
            {
                if (filterDuplicates)
                {
                    // Sorting newest first makes Distinct keep the newest entry for each
                    // Name/Identifier pair, then the result is put back in ascending time order.
                    // Example: A at 9, B at 7, A at 5 gives A9, B7, A5, then A9, B7, then B7, A9.
                    list = _List.OrderByDescending(e => e.LastUpdateTicksSince2020).Distinct(EntityUpdateComparerInstance).OrderBy(e => e.LastUpdateTicksSince2020).ToList();
                }
                else
                {
                    list = new List<SimpleEntityUpdate>(_List);
                }

                if (clear)
                {
                    _List.Clear();
                }
            }

            return list;
        }

        #endregion [ Entity Update List ]

        #region [ DateTimeOffset Read/Write ]

        /// <summary>
        /// Reads the saved tick count from LastUpdate.txt; text that does not parse as a long is
        /// logged and leaves LastUpdateTime unchanged.
        /// </summary>
        private async Task ReadLastConnectionTimeFromDiskAsync()
        {
            IFileStoreContainer dataContainer = await GetDataContainer().ConfigureAwait(false);

            if (await dataContainer.FileExistsAsync(DateTimeFileName).ConfigureAwait(false))
            {
                string dateTimeOffSet = string.Empty;
                using (System.IO.Stream stream = await (await dataContainer.GetFileAsync(DateTimeFileName).ConfigureAwait(false)).GetStreamAsync().ConfigureAwait(false))
                {
                    using (System.IO.StreamReader streamReader = new System.IO.StreamReader(stream, Encoding.UTF8))
                    {
                        dateTimeOffSet = await streamReader.ReadToEndAsync().ConfigureAwait(false);
                    }
                }
                if (long.TryParse(dateTimeOffSet, out long ticks))
                {
                    // The file holds UTC ticks, so the value is rebuilt with a zero offset.
                    LastUpdateTime = new DateTimeOffset(ticks, TimeSpan.Zero);
                }
                else
                {
                    _logger?.LogCode(LogCode.Iclient_FailReadSignalConnectionTime);
                }
            }
        }

        private async Task WriteLastConnectionTimeToDiskAsync()
        {
            IFileStoreContainer dataContainer = await GetDataContainer().ConfigureAwait(false);

            if (LastUpdateTime == null && await dataContainer.FileExistsAsync(DateTimeFileName).ConfigureAwait(false))
            {
                (await dataContainer.GetFileAsync(DateTimeFileName).ConfigureAwait(false)).DeleteFile();
            }

            // Writes the UTC ticks as decimal text, the form ReadLastConnectionTimeFromDiskAsync
            // parses back.
            using (var memoryStream = new System.IO.MemoryStream())
            {
                using (var stringWritter = new System.IO.StreamWriter(memoryStream))
                {
                    stringWritter.Write(LastUpdateTime.Value.UtcTicks.ToString());
                    stringWritter.Flush();
                    // The stream is rewound after the flush so the upload reads from the first
                    // byte.
                    memoryStream.Position = 0;
                    await dataContainer.UploadStreamAsync(memoryStream, DateTimeFileName).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Updates the in-memory time and persists it, so a restart resumes checks from the same
        /// point.
        /// </summary>
        public async Task SetLastUpdateTimeAsync(DateTimeOffset dateTimeOffset)
        {
            LastUpdateTime = dateTimeOffset;
            await WriteLastConnectionTimeToDiskAsync().ConfigureAwait(false);
        }

        #endregion [ DateTimeOffset Read/Write ]

        /// <summary>
        /// Entry point of IUpdateManager; runs one pass over the queue.
        /// </summary>
        public async Task RunAsync()
        {
            await ProcessUpdateQueueAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Applies every queued update once, then notifies listeners, re-queues failures and
        /// advances LastUpdateTime to the newest update handled.
        /// </summary>
        public async Task ProcessUpdateQueueAsync()
        {
            if (_connectionManger?.ConnectionState != ConnectionState.Connected) return;
            // Waits for a server check newer than the latest connect; running earlier could apply
            // an incomplete set and move LastUpdateTime past missing changes.
            if (lastCheckForUpdate == null || lastCheckForUpdate < lastConnectionToSignal) return;

            await UpdateLock.WaitAsync().ConfigureAwait(false);
            try
            {
                if (cancellationTokenSource.IsCancellationRequested) return;

                // Takes the whole queue and clears it, so updates added during this run wait for
                // the next run.
                var updatesList = GetList(false, true);

                var failedUpdates = new List<SimpleEntityUpdate>();
                var successfulUpdates = new List<SimpleEntityUpdate>();

                DateTimeOffset? lastUpdateDate = null;

                var updatedList = new List<UpdateObject>();
                SimpleEntityUpdate lastUpdate = null;

                foreach (var update in updatesList)
                {
                    var entityName = update.Name;
                    var identifier = update.Identifier;

                    // numericIdentifier is used only in log entries; it stays 0 when the
                    // identifier cannot be turned into a long.
                    long numericIdentifier = 0;
                    if (identifier is string)
                    {
                        long.TryParse(identifier as string, out numericIdentifier);
                    }
                    else
                    {
                        try
                        {
                            // This cast can throw for identifiers that are not a long, which is
                            // caught and logged as a warning only.
                            numericIdentifier = (long)identifier;
                        }
                        catch (Exception ex)
                        {
                            _logger?.Log(LogLevel.Warning, ex, "Failed to parse numeric identifier for {EntityName}", entityName);
                        }
                    }
                    try
                    {
                        var parentEntityName = update.ParentName;
                        var parentEntityIdentifier = update.ParentIdentifier;


                        if (lastUpdate != null && EntityUpdateComparerInstance.Equals(update, lastUpdate))
                        {
                            _logger?.LogCode(LogCode.Iclient_Skipped_FailedUpdate, ReflectionUtils.GetTypeFromString(entityName), numericIdentifier);
                            continue;
                        }

                        // Each Name/Identifier pair is applied once per run. Example: two queued
                        // updates for the same entity, the second is logged as already processed.
                        if (!successfulUpdates.Any(u => EntityUpdateComparerInstance.Equals(u, update)))
                        {

                            _logger?.LogCode(LogCode.Iclient_ProcessUpdate, ReflectionUtils.GetTypeFromString(entityName), numericIdentifier);

                            using (var scope = IclientCore.Container.CreateScope())
                            {
                                var repositoryProvider = new Calvora.EvtaVel.Iclient.Core.Repositories.RepositoryProvider(IclientCore.RepositoriesAssemblies, scope);
                                var repo = repositoryProvider.GetRepository(entityName);
                                IBaseEntity local = null;

                                if (repo != null)
                                {
                                    local = await repo.GetAsync(identifier).ConfigureAwait(false);
                                }

                                // No local copy means the entity is new on this device; this flag
                                // is passed through to UpdateObject.Added.
                                bool added = local == null;
                                //Check if entity has related entites that is updated, but the entity it self is not, so we only need to update the related entities
                                bool alreadyProcess = false;
                                bool checkRelated = false;
                                // A new child entity with a parent is handled through its parent:
                                // skipped if the parent is already in updatedList, otherwise the
                                // parent is looked up in its own repository.
                                if (added && !string.IsNullOrEmpty(parentEntityName))
                                {
                                    alreadyProcess = updatedList.Any(e => e.Entity.GetType().FullName == parentEntityName && e.Entity.GetIdentifier().ToString().Equals(parentEntityIdentifier.ToString()));
                                    if (!alreadyProcess)
                                    {
                                        repo = repositoryProvider.GetRepository(parentEntityName);
                                        if (repo != null)
                                        {
                                            local = await repo.GetAsync(parentEntityIdentifier).ConfigureAwait(false);
                                            if (local == null)
                                            {
                                                checkRelated = true;
                                            }
                                            else
                                            {
                                                // The stored parent is refetched instead of the
                                                // child, with repo now pointing at the parent
                                                // repository, so the child arrives as a related
                                                // entity of the parent.
                                                identifier = parentEntityIdentifier;
                                            }
                                        }
                                    }
                                }

                                // Reached when neither the child nor its parent exists locally;
                                // each related entity that does exist locally is refetched through
                                // its own repository.
                                if (checkRelated && update.Related.Count > 0)
                                {
                                    // Single entity does not exist locally, let's test for all the updates
                                    foreach (var related in update.Related)
                                    {
                                        repo = repositoryProvider.GetRepository(related.EntityType);
                                        if (repo == null) continue;
                                        local = await repo.GetAsync(related.Identifier).ConfigureAwait(false);
                                        identifier = related.Identifier;
                                        if (local != null)
                                        {
                                            await ProccessEntityAsync(failedUpdates, successfulUpdates, entityName, identifier, update, numericIdentifier, repo, local, added, repositoryProvider, scope, updatedList).ConfigureAwait(false);
                                        }
                                    }
                                }
                                else if (repo != null && !alreadyProcess)
                                {
                                    // Normal path: the entity's own repository, with local either
                                    // the stored copy (update) or null (new entity).
                                    await ProccessEntityAsync(failedUpdates, successfulUpdates, entityName, identifier, update, numericIdentifier, repo, local, added, repositoryProvider, scope, updatedList).ConfigureAwait(false);
                                }
                                else
                                {
                                    if (!alreadyProcess)
                                    {
                                        _logger?.LogCode(LogCode.Iclient_Skipped_FailedUpdate, ReflectionUtils.GetTypeFromString(entityName), numericIdentifier);
                                    }
                                }
                            }
                        }
                        else
                        {
                            _logger?.LogCode(LogCode.Iclient_Skipped_ProcessedUpdate, ReflectionUtils.GetTypeFromString(entityName), numericIdentifier);
                        }

                        // Tracks the newest LastUpdate among updates that did not throw, including
                        // skipped ones, so they are not requested again; it becomes the new
                        // LastUpdateTime.
                        if (lastUpdateDate == null || update.LastUpdate > lastUpdateDate)
                        {
                            lastUpdateDate = update.LastUpdate;
                        }
                    }
                    catch (RepositoryException e)
                    {
                        // MustRetry re-queues the update and keeps LastUpdateTime from covering
                        // it; otherwise the update is dropped but still counted as handled.
                        if (e.MustRetry)
                        {
                            failedUpdates.Add(update);
                            _logger?.LogCode(LogCode.Iclient_Failed_EntityUpdate, ReflectionUtils.GetTypeFromString(update.Name), numericIdentifier, e, ("Reason", "UnknownError"));
                        }
                        else
                        {
                            _logger?.Log(LogLevel.Warning, "Skipping update of {Entity} {EntityId}", entityName, identifier);
                            if (lastUpdateDate == null || update.LastUpdate > lastUpdateDate)
                            {
                                lastUpdateDate = update.LastUpdate;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Any other failure re-queues the update and does not advance
                        // lastUpdateDate.
                        failedUpdates.Add(update);
                        _logger?.LogCode(LogCode.Iclient_Failed_EntityUpdate, ReflectionUtils.GetTypeFromString(update.Name), numericIdentifier, e, ("Reason", "UnknownError"));
                    }
                }

                try
                {
                    using (var scope = IclientCore.Container.CreateScope())
                    {
                        // The notifier is optional; when it is missing or throws, the updates are
                        // still kept and the time still advances.
                        var updateNotifierService = scope.ServiceProvider.GetService<EvtaVel.BusinessLayer.Common.IUpdateNotifierService>();
                        if (updateNotifierService != null)
                        {
                            await updateNotifierService.UpdateEntitiesListAsync(updatedList).ConfigureAwait(false);
                        }
                    }
                }
                catch (Exception e)
                {
                    _logger?.LogCode(LogCode.Iclient_NotifyUpdateError, e);
                }

                // Failures go back into the queue without starting a run, so they wait for the
                // next scheduled job, Add or reconnect.
                AddFailed(failedUpdates);

                // The stored time only moves forward. Example: stored 10:00, batch newest 10:05
                // saves 10:05; a batch whose newest is 09:55 leaves 10:00.
                if (lastUpdateDate != null && (lastUpdateDate > LastUpdateTime || LastUpdateTime == null))
                {
                    await SetLastUpdateTimeAsync(lastUpdateDate.Value).ConfigureAwait(false);
                }

            }
            finally
            {
                UpdateLock.Release();
            }
        }

        /// <summary>
        /// Fetches one entity, then either persists it with all related entities and queues its
        /// files, or deletes the local copy, recording the outcome in failedUpdates or
        /// successfulUpdates and, on success, in updatedList.
        /// </summary>
        private async Task ProccessEntityAsync(List<SimpleEntityUpdate> failedUpdates, List<SimpleEntityUpdate> successfulUpdates, string entityName, object identifier, SimpleEntityUpdate update, long numericIdentifier, IRepository<IBaseEntity> repo, IBaseEntity local, bool added, Calvora.EvtaVel.Iclient.Core.Repositories.RepositoryProvider repositoryProvider, IServiceScope scope, List<UpdateObject> updatedList)
        {
            IBaseEntity result = null;

            bool deleted = false;
            try
            {
                // A DeletedEntityException from the fetch means the entity no longer exists and
                // turns this into a delete.
                result = await repo.FetchAsync(identifier).ConfigureAwait(false);
            }
            catch (DeletedEntityException)
            {
                deleted = true;
            }

            if (result != null)
            {
                // The state tells PersistAsync whether to insert or update, based on whether a
                // local copy was found.
                result.EntityState = local == null ? EntityState.Added : EntityState.Modified;
                var crawler = scope.ServiceProvider.GetRequiredService<EntitiesCrawler>();
                // Missing repositories are ignored and disabled entities are excluded while
                // related entities are gathered.
                crawler.IgnoreMissingRepositories = true;
                crawler.AllowDisabled = false;

                //Get all the entities from the related entities
                // The fetched entity and its rows are cached first, so the stored copy met on the way (a clip in its
                // playlist, an urgent message in its display) gives way to them; its Full lists are fetched again.
                crawler.AddToCache(result);
                // The third argument is passed as true; the returned set is saved together with
                // the root entity below.
                var relatedEntities = await crawler.LoadRelatedEntitiesAsync(result, repositoryProvider, true).ConfigureAwait(false);

                //Save all the entities and related entites
                var saved = await repo.PersistAsync(result, relatedEntities).ConfigureAwait(false);
                // A failed save re-queues the update through failedUpdates and the entity is not
                // reported to listeners.
                if (saved.Result == SaveResultTypes.Failed)
                {
                    failedUpdates.Add(update);
                    _logger?.LogCode(LogCode.Iclient_Failed_EntityUpdate, ReflectionUtils.GetTypeFromString(entityName), numericIdentifier, ("Reason", "SaveFailed"));
                }
                else
                {
                    successfulUpdates.Add(update);

                    updatedList.Add(new UpdateObject() { Entity = result, Added = added });

                    // Files that belong to a group (FileGroupId other than 0) are left to the file
                    // group downloads below; only standalone files are queued here.
                    var entitiesFiles = Calvora.Common.DataHandler.EntitiesCrawler.GetAllRelatedEntities(result).Where(e => e.Key is Calvora.EvtaVel.Files.File).Select(e => (Calvora.EvtaVel.Files.File)e.Key).ToList();

                    if (entitiesFiles.Any())
                    {
                        var filesDownloadQueue = scope.ServiceProvider.GetRequiredService<FilesDownloadQueue>();
                        foreach (var file in entitiesFiles.Where(f => f.FileGroupId == 0))
                        {
                            await filesDownloadQueue.DownloadFile(file, new Session(scope), default).ConfigureAwait(false);
                        }
                    }

                    // Every FileGroup reachable from the saved entity is queued on
                    // FileGroupsDownloadQueue.
                    var entitiesFileGroups = Calvora.Common.DataHandler.EntitiesCrawler.GetAllRelatedEntities(result).Where(e => e.Key is Calvora.EvtaVel.Files.FileGroup).Select(e => (Calvora.EvtaVel.Files.FileGroup)e.Key).ToList();

                    if (entitiesFileGroups.Any())
                    {
                        var filesDownloadQueue = scope.ServiceProvider.GetRequiredService<FileGroupsDownloadQueue>();
                        foreach (var fileGroup in entitiesFileGroups)
                        {
                            await filesDownloadQueue.DownloadFile(fileGroup, new Session(scope), default).ConfigureAwait(false);
                        }
                    }
                }
            }
            else if (deleted && local != null)
            {
                var deleteResult = await repo.DeleteAsync(local).ConfigureAwait(false);
                // The local object is flagged as deleted before listeners receive it in
                // updatedList.
                local.Deleted = true;
                // A failed delete re-queues the update; any other result counts as success.
                if (deleteResult.Result == DeleteResultTypes.Failed || deleteResult.Result == DeleteResultTypes.Failed)
                {
                    failedUpdates.Add(update);
                    _logger?.LogCode(LogCode.Iclient_Failed_EntityUpdate, ReflectionUtils.GetTypeFromString(entityName), numericIdentifier, ("Reason", "DeleteFailed"));
                }
                else
                {
                    successfulUpdates.Add(update);
                    updatedList.Add(new UpdateObject() { Entity = local, Added = added });
                }


            }
            else
            {
                // Reached when the fetch returned nothing, or reported a deletion for an entity
                // that has no local copy; both are logged as FetchFailed and re-queued.
                failedUpdates.Add(update);
                _logger?.LogCode(LogCode.Iclient_Failed_EntityUpdate, ReflectionUtils.GetTypeFromString(entityName), numericIdentifier, ("Reason", "FetchFailed"));
            }
        }

        #region [ AddFailed ]
        /// <summary>
        /// Re-queues updates without starting a new run, which keeps a failing update from retrying
        /// in a tight loop.
        /// </summary>
        private void AddFailed(IEnumerable<SimpleEntityUpdate> failedUpdates)
        {
            Add(failedUpdates, false);
        }
        #endregion [ AddFailed ]

        #region [ Dispose ]

        #region [ IDisposable Support ]

        private bool disposedValue = false;

        /// <summary>
        /// Unregisters the scheduled job, unhooks the connection event and cancels the token, which
        /// makes CheckForUpdateAsync and ProcessUpdateQueueAsync return at their next cancellation
        /// check; the flag makes repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (!string.IsNullOrEmpty(_JobKey))
                    {
                        _Scheduler.UnRegister(_JobKey);
                    }
                    if (_connectionManger != null)
                    {
                        _connectionManger.ConnectionStateChanged -= ConnectionStateChanged;
                    }
                    cancellationTokenSource?.Cancel();
                    cancellationTokenSource?.Dispose();
                }

                disposedValue = true;
            }
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
        }

        #endregion [ IDisposable Support ]

        #endregion [ Dispose ]
    }
}
