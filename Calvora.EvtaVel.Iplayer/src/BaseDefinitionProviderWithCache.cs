/*
 * Caches, for each display id, a display definition and the player-level on/off schedule, upgrade
 * schedule, commands and account group, all loaded through abstract getters that a subclass
 * implements. An IplayerDefinition is built from them once per fill. Each public method takes
 * displaysLock for the id, then calls GetDisplayFromCacheAsync, which creates the entry under Lock
 * if it is missing and loads any member that is still null. Clip and player-data updates write
 * into the entry's PlayerData. Invalidation nulls the loaded members but keeps each entry and its
 * PlayerData, so accumulated player data survives it.
 */
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Files;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Products.Player;
using Calvora.EvtaVel.Iplayer.ModelDefinition;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Calvora.Common.Threading;
using Microsoft.Extensions.Logging;
using Calvora.Common;
using Calvora.EvtaVel.Data;

namespace Calvora.EvtaVel.Iplayer
{
    public abstract class BaseDefinitionProviderWithCache : BaseDefinitionProvider, IDisposable
    {
        /// <summary>
        /// One display's cached state. PlayerData is created with the entry and is never reset by
        /// InvalidateCacheAsync; every other member starts null and is filled on demand. It is
        /// nested here, so it is a different type from the top-level IplayerDefinitionAndData in
        /// this namespace.
        /// </summary>
        public class IplayerDefinitionAndData
        {
            public PlayerData PlayerData { get; set; } = new PlayerData();
            public DisplayDefinition DisplayDefinition { get; set; }
            public IplayerDefinition IplayerDefinition { get; set; }
            public PlayerDisplayOnOffSchedule PlayerDisplayOnOffSchedule { get; set; }
                         
            public PlayerUpgradeSchedule PlayerUpgradeSchedule { get; set; }

            public List<PlayerCommand> PlayerCommands { get; set; }
            public AccountGroup AccountGroup { get;  set; }

            /// <summary>
            /// UTC ticks stamped just before the display definition is requested, so it records
            /// when that load began; GetPlayerDefinitionAsync turns it into RetrievalDate.
            /// </summary>
            public long? LastUpdateTicks { get; set; }
        }

        private bool disposedValue;

        public BaseDefinitionProviderWithCache(IFilenameProvider filenameProvider, IServiceProvider serviceProvider, ILogger logger = null) : base(filenameProvider, serviceProvider, logger)
        {
        }

        public override bool SupportsCache
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Every public method enters and exits this for the display id. GetDisplayFromCacheAsync
        /// depends on it, because it fills entry members outside Lock. One display at a time: the
        /// provider is the player's single instance, and every display shares its services' database context.
        /// </summary>
        protected readonly RoundRobinLock displaysLock = new RoundRobinLock(1, null);
        /// <summary>
        /// Guards only the dictionary itself: lookup, add and the invalidation's copy of it. It does not
        /// guard the loading of entry members.
        /// </summary>
        private readonly object Lock = new object();
        /// <summary>
        /// Keyed by display id. Dispose sets it to null; the null-conditional calls in
        /// GetDisplayFromCacheAsync then skip both lookup and add, so each later call gets a fresh
        /// entry that is never stored.
        /// </summary>
        protected Dictionary<long, IplayerDefinitionAndData> DisplayCache = new Dictionary<long, IplayerDefinitionAndData>();

        /// <summary>
        /// Entries and their PlayerData are kept. Nulling the rest makes the next access for each
        /// display reload everything and rebuild its IplayerDefinition. Each display's entry is
        /// nulled under displaysLock, after a build that began before the update's save has stored
        /// what it read.
        /// </summary>
        public override async Task InvalidateCacheAsync()
        {
            // The entries are copied under Lock and the loop runs on the copy, because C# does not
            // allow await inside a lock block and each entry needs an awaited displaysLock.
            List<KeyValuePair<long, IplayerDefinitionAndData>> entries;
            lock (Lock)
            {
                entries = new List<KeyValuePair<long, IplayerDefinitionAndData>>(DisplayCache);
            }
            foreach (var (displayId, cache) in entries)
            {
                await displaysLock.EnterLockAsync(displayId).ConfigureAwait(false);
                try
                {
                    cache.DisplayDefinition = null;
                    cache.IplayerDefinition = null;
                    cache.PlayerDisplayOnOffSchedule = null;
                    cache.PlayerUpgradeSchedule = null;
                    cache.PlayerCommands = null;
                    cache.LastUpdateTicks = null;
                    cache.AccountGroup = null;
                }
                finally
                {
                    await displaysLock.ExitLockAsync(displayId).ConfigureAwait(false);
                }
            }
        }
        /// <summary>
        /// Callers must already hold displaysLock for displayId. The display definition loads first
        /// because the other four loads need its PlayerId. When PlayerId is 0 or negative, those
        /// four stay null and are checked again on every call.
        /// </summary>
        private async Task<IplayerDefinitionAndData> GetDisplayFromCacheAsync(long displayId)
        {
            IplayerDefinitionAndData cache = null;
            lock (Lock)
            {
                DisplayCache?.TryGetValue(displayId, out cache);
                if (cache == null)
                {
                    cache = new IplayerDefinitionAndData();
                    DisplayCache?.Add(displayId, cache);
                }
            }
            if (cache.DisplayDefinition == null)
            {
                // The stamp is set before the await, so a slow load does not push the retrieval
                // time later.
                cache.LastUpdateTicks = DateTimeOffset.UtcNow.UtcTicks;
                cache.DisplayDefinition = await GetDisplayAsync(displayId).ConfigureAwait(false);
            }
            if (cache.PlayerDisplayOnOffSchedule == null && cache.DisplayDefinition.PlayerId > 0)
            {
                cache.PlayerDisplayOnOffSchedule = await GetPlayerDisplayOnOffSchedule(cache.DisplayDefinition.PlayerId).ConfigureAwait(false);
            }
            if (cache.PlayerUpgradeSchedule == null && cache.DisplayDefinition.PlayerId > 0)
            {
                cache.PlayerUpgradeSchedule = await GetPlayerUpgradeSchedule(cache.DisplayDefinition.PlayerId).ConfigureAwait(false);
            }
            if (cache.PlayerCommands == null && cache.DisplayDefinition.PlayerId > 0)
            {
                cache.PlayerCommands = await GetPlayerCommands(cache.DisplayDefinition.PlayerId).ConfigureAwait(false);
            }
            if (cache.AccountGroup == null && cache.DisplayDefinition.PlayerId > 0)
            {
                cache.AccountGroup = await GetPlayerAccountGroup(cache.DisplayDefinition.PlayerId).ConfigureAwait(false);
            }
            return cache;
        }
        
        protected abstract Task<DisplayDefinition> GetDisplayAsync(long displayId);

        protected abstract Task<PlayerDisplayOnOffSchedule> GetPlayerDisplayOnOffSchedule(long playerId);


        protected abstract Task<PlayerUpgradeSchedule> GetPlayerUpgradeSchedule(long playerId);

        protected abstract Task<List<PlayerCommand>> GetPlayerCommands(long playerId);

        protected abstract Task<AccountGroup> GetPlayerAccountGroup(long playerId);

        /// <summary>
        /// The definition is built only when the entry has none. filePath is used only in that
        /// build, so later calls with another filePath get the cached definition until the next
        /// invalidation.
        /// </summary>
        public override async Task<IplayerDefinition> GetPlayerDefinitionAsync(long displayId, IplayerFilePath filePath)
        {
            await displaysLock.EnterLockAsync(displayId).ConfigureAwait(false);
            IplayerDefinitionAndData cache;
            try
            {
                cache = await GetDisplayFromCacheAsync(displayId).ConfigureAwait(false);
                if (cache.IplayerDefinition == null)
                {
                    cache.IplayerDefinition = new IplayerDefinition(cache.DisplayDefinition, filePath, cache.PlayerDisplayOnOffSchedule, cache.PlayerUpgradeSchedule, cache.PlayerCommands, cache.AccountGroup)
                    {
                        RetrievalDate = EntityUpdate.ConvertToTicksSince2020(cache.LastUpdateTicks ?? DateTimeOffset.UtcNow.UtcTicks)
                    };
                }
            }
            finally
            {
                await displaysLock.ExitLockAsync(displayId).ConfigureAwait(false);
            }
            return cache.IplayerDefinition;
        }

        public override async Task<(IEnumerable<PlayerData.Datasource>, IEnumerable<DataProviderConfiguration>)> UpdateClipDataAsync(long displayId, Clip clip)
        {
            await displaysLock.EnterLockAsync(displayId).ConfigureAwait(false);
            try
            {
                var cache = await GetDisplayFromCacheAsync(displayId).ConfigureAwait(false);
                try
                {
                    cache.PlayerData.BeginTransaction();
                    // Passes the entry's PlayerData to the three-argument overload, so changes
                    // build up in the cached instance between calls.
                    await UpdateClipDataAsync(displayId, clip, cache.PlayerData).ConfigureAwait(false);
                    return cache.PlayerData.EndTransaction();
                }
                catch (Exception)
                {
                    cache.PlayerData.EndTransaction();
                    throw;
                }
            }            
            finally
            {
                await displaysLock.ExitLockAsync(displayId).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// All clips share one transaction, so the caller gets one combined result. If any clip
        /// throws, the transaction is ended and the exception rethrown.
        /// </summary>
        public override async Task<(IEnumerable<PlayerData.Datasource>, IEnumerable<DataProviderConfiguration>)> UpdateClipsDataAsync(long displayId, IEnumerable<Clip> clips)
        {
            await displaysLock.EnterLockAsync(displayId).ConfigureAwait(false);
            try
            {
                var cache = await GetDisplayFromCacheAsync(displayId).ConfigureAwait(false);
                try
                {
                    cache.PlayerData.BeginTransaction();
                    foreach (var clip in clips)
                    {
                        await UpdateClipDataAsync(displayId, clip, cache.PlayerData).ConfigureAwait(false);
                    }
                    return cache.PlayerData.EndTransaction();
                }
                catch (Exception)
                {
                    cache.PlayerData.EndTransaction();
                    throw;
                }
            }
            finally
            {
                await displaysLock.ExitLockAsync(displayId).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Same transaction pattern as the clip updates, with isUpdate fixed to false.
        /// </summary>
        public override async Task<(IEnumerable<PlayerData.Datasource>, IEnumerable<DataProviderConfiguration>)> GetPlayerDataUpdatesAsync(long displayId, IplayerFilePath filePath)
        {
            await displaysLock.EnterLockAsync(displayId).ConfigureAwait(false);
            try
            {
                var cache = await GetDisplayFromCacheAsync(displayId).ConfigureAwait(false);
                try
                {
                    cache.PlayerData.BeginTransaction();
                    await UpdatePlayerDataAsync(cache.DisplayDefinition, cache.PlayerData, filePath, false).ConfigureAwait(false);
                    return cache.PlayerData.EndTransaction();
                }
                catch (Exception)
                {
                    cache.PlayerData.EndTransaction();
                    throw;
                }
            }
            finally
            {
                await displaysLock.ExitLockAsync(displayId).ConfigureAwait(false);
            }
        }
        /// <summary>
        /// No transaction here. The returned object is the cached PlayerData itself, not a
        /// snapshot, so later updates for this display change what the caller holds.
        /// </summary>
        public override async Task<PlayerData> GetPlayerDataAsync(long displayId, bool isUpdate, IplayerFilePath filePath)
        {
            await displaysLock.EnterLockAsync(displayId).ConfigureAwait(false);
            PlayerData result;
            try
            {
                var cache = await GetDisplayFromCacheAsync(displayId).ConfigureAwait(false);
                result = cache.PlayerData;
                await UpdatePlayerDataAsync(cache.DisplayDefinition, cache.PlayerData, filePath, isUpdate).ConfigureAwait(false);
            }
            finally
            {
                await displaysLock.ExitLockAsync(displayId).ConfigureAwait(false);
            }
            return result;
        }

        #region IDisposable Support
        /// <summary>
        /// Only the disposing path clears and drops the dictionary. disposedValue makes a second
        /// call do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    DisplayCache.Clear();
                    DisplayCache = null;
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
        }
        #endregion
    }
}
