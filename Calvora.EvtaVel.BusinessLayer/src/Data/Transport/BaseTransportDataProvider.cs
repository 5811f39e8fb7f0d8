using Calvora.Common.Logging;
using Calvora.Common.Scheduler;
using Calvora.EvtaVel.BusinessLayer.Caching;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Transport;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Transport;
using Calvora.EvtaVel.BusinessLayer.Scheduler;
using Calvora.EvtaVel.Utils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.BusinessLayer.Data.Transport
{
    public abstract class BaseTransportDataProvider<DataType> : BaseDataProvider, ITransportClipDataProvider
        where DataType : BaseTransportData
    {
        protected readonly ICachingStore cachingStore;

        protected ExternalDataUpdateTracker updateTracker;
        protected DateTimeOffset? overrideCurrentTime;
        private static object FailedRequestLoggerLock = new object();
        private static int FailedRequestLoggerCounter = 0;
        private static int MaxFailedRequestsLogged = 10;
        private static ConcurrentDictionary<long, DataGatheringType> LastKnownDataGatheringTypeForClip = new ConcurrentDictionary<long, DataGatheringType>();
        public abstract Type GetSortEnumType();
        protected abstract Task AddServicesOutagesToDataAsync(DataType data, TransportClip transportClip);
        public abstract Task<IEnumerable<IStop>> GetStops(IServiceProvider serviceProvider);
        public abstract Task<IEnumerable<IRoute>> GetRoutes(IServiceProvider serviceProvider);
        /// <summary>
        /// Setting an override time turns live data off by default, so only schedule data is
        /// gathered.
        /// </summary>
        protected virtual bool SupportsLiveData => !overrideCurrentTime.HasValue;
        protected virtual bool SupportsScheduleData => true;
        protected virtual TimeZoneInfo TimeZone => TimeZoneInfo.Local;
        protected abstract void SortData(DataType data, TransportClip clip);
        /// <summary>
        /// The override time is used as is. Otherwise UTC now is converted to the provider's time
        /// zone.
        /// </summary>
        public DateTimeOffset CurrentTime => overrideCurrentTime ?? TimeZoneInfo.ConvertTime(DateTimeOffset.UtcNow, TimeZone);
        protected abstract Task<DataType> GetLiveData(TransportClip transportClip, IServiceProvider serviceProvider);
        protected abstract Task<DataType> GetScheduleData(TransportClip transportClip, IServiceProvider serviceProvider);
        public abstract Task<TransportComponentData> GetDataForComponentAsync(TransportComponent component);

        public BaseTransportDataProvider(ICachingStore cachingStore, ICalvoraLogger logger, ExternalDataUpdateTracker updateTracker = null, IScheduler scheduler = null) : base(logger, scheduler)
        {
            this.updateTracker = updateTracker;
            this.cachingStore = cachingStore;
            this.logger = logger;
        }


        public override void SetOverrideCurrentTime(DateTimeOffset overrideCurrentTime)
        {
            this.overrideCurrentTime = overrideCurrentTime;
        }

        public virtual Type GetGroupByEnumType()
        {
            return typeof(TransportClipGroupBy);
        }

        public virtual int GetDefaultGroupBy()
        {
            return (int)TransportClipGroupBy.Destination;
        }

        public virtual Array GetGroupBySupportedValues()
        {
            return Enum.GetValues(GetGroupByEnumType());
        }

        protected virtual void OnDataGatheringTypeChange(DataGatheringType type, Clip clip)
        {
          
        }
        protected virtual void OnRequestFailed(byte[] response, Clip clip)
        {
            try
            {
                lock (FailedRequestLoggerLock)
                {
                    // The counter stays between 1 and MaxFailedRequestsLogged + 1. Exceptions are
                    // swallowed, so this hook never throws.
                    if (FailedRequestLoggerCounter > MaxFailedRequestsLogged)
                    {
                        FailedRequestLoggerCounter = 0;
                    }

                    FailedRequestLoggerCounter++;
                }
            }
            catch (Exception) { }
        }

        public async Task<TransportComponentData> GetDataForComponentAsync(TransportComponent component, DisplayTemplateLink link, IServiceProvider serviceProvider)
        {
            return await GetDataForComponentAsync(component).ConfigureAwait(false);
        }

        public async Task<List<BaseTransportData>> GetDatasForClipAsync(TransportClip clip, IServiceProvider serviceProvider)
        {
            return new List<BaseTransportData>() { await GetDataForClipAsync(clip, serviceProvider).ConfigureAwait(false) };
        }
        
        public virtual async Task<BaseTransportData> GetDataForClipAsync(TransportClip clip, IServiceProvider serviceProvider)
        {
            try
            {
                
                DataType data = null;
                
                if(SupportsLiveData)
                {
                    data = await GetLiveData(clip, serviceProvider).ConfigureAwait(false);
                }

                // Schedule data is used when live data is unsupported, or when the live fetch
#if OTHER_VARIANT // another variant of this block, built on types this tree lacks; not compiled
                // returned null or no events. Live data that has events is kept as is.
                if (SupportsScheduleData && (!SupportsLiveData || data == null || data.Events.IsEmpty()))
                {
                    // When the clip ignores schedule updates or does not auto-schedule, the
                    // schedule is fetched on every call and replaces any live data. DataType is
                    // not set to Schedule on this path.
                    switch (clip.IgnoreScheduleUpdate || !clip.AutoSchedule)
                    {
                        case true:
                            logger.Log(LogLevel.Debug, "Schedule update is ignored for clip {clip}", clip);
                            data = await GetScheduleData(clip, serviceProvider).ConfigureAwait(false);
                            break;
                        case false:
                            logger.Log(LogLevel.Debug, "Updating schedule for clip {clip}", clip);
                            
                            // Refetch only when there is no data, no schedule, or the schedule is
                            // at least a minute old. For example, a schedule updated at 10:00:30
                            // is refetched from 10:01:30.
                            if (data == null || !data.HasSchedule || (DateTimeOffset.Now - data.LastUpdatedSchedule).TotalMinutes >= 1)
                            {
                                logger.Log(LogLevel.Information, "Clip {clip} has to update it's schedule", clip);
                                
                                var scheduleData = await GetScheduleData(clip, serviceProvider).ConfigureAwait(false);
                                scheduleData.DataType = DataGatheringType.Schedule;

                                if(data != null)
                                {
                                    // Live times from the earlier result are copied into the fresh
                                    // schedule, so falling back to the schedule does not drop
                                    // them.
                                    scheduleData.CopyLiveTimesFrom(data, clip);
                                }

                                data = scheduleData;
                                
                            }

                            break;
                    }
                }
#else
                // returned null. Live data is kept as is.
                if (SupportsScheduleData && (!SupportsLiveData || data == null))
                {
                    logger.Log(LogLevel.Debug, "Updating schedule for clip {clip}", clip);
                    data = await GetScheduleData(clip, serviceProvider).ConfigureAwait(false);
                    data.DataGatheringType = DataGatheringType.Schedule;
                }
#endif

                // The method never returns null. With no live or schedule data it returns an empty
                // DataType built from the clip.
#if OTHER_VARIANT // another variant of this block, built on types this tree lacks; not compiled
                data = data ?? (DataType)Activator.CreateInstance(typeof(DataType), clip);
                data.Clip = clip;
                data.ProviderId = clip.ProviderId;
                
                await AddServicesOutagesToDataAsync(data, clip).ConfigureAwait(false);

                data.Filter = clip.Filter;

                data.CustomFilter = clip.CustomFilter;

                data.Normalize(clip);

                data.SortField = clip.GetSortField();

                data.SortAscending= clip.IsSortAscending();
                
                data.GroupBy = clip.GroupBy;

                data.Mode = clip.Mode;

                data.LongMessageScaleTime = clip.LongMessageScaleTime;
#else
                data = data ?? (DataType)Activator.CreateInstance(typeof(DataType), clip);

                await AddServicesOutagesToDataAsync(data, clip).ConfigureAwait(false);

                // Filtering, grouping and display options stay on the clip, which the player
                // reads; the provider only orders the data.
                SortData(data, clip);
#endif

                // The previous type is keyed by clip id in a static dictionary. It is shared by
                // all instances with the same DataType. A clip seen for the first time has no
                // entry.
                if (LastKnownDataGatheringTypeForClip.TryGetValue(clip.Id, out var lastKnown))
                {
                    if (lastKnown != data.DataGatheringType)
                    {
                        OnDataGatheringTypeChange(data.DataGatheringType, clip);
                    }
                }
                LastKnownDataGatheringTypeForClip[clip.Id] = data.DataGatheringType;

                return data;
            }
            catch (Exception e)
            {
                logger.LogCode(LogCode.DataProvider_GatheringError, e);
                throw;
            }
            finally
            {
                // The clip is recorded even when gathering throws. The exception is logged and
                // rethrown with its original stack.
                if(updateTracker != null)
                {
                    updateTracker.AddOrUpdate(clip);
                }
            }
        }

        protected async Task ValidateCacheValidityForUrl(string url)
        {
            // Runs only when this URL has not yet been seen for the current
            // Configuration.LastUpdate. The URL is recorded before the cache check, so later calls
            // skip until LastUpdate advances.
            if (!DataProvidersLastKnownLastUpdateByUrl.TryGetValue(url, out var providerLastUpdate) || providerLastUpdate < Configuration.LastUpdate)
            {
                DataProvidersLastKnownLastUpdateByUrl.AddOrUpdate(url, (key) => Configuration.LastUpdate,
                    (key, oldValue) => Configuration.LastUpdate);

                var apiLastValidationDate = await CachingStoreUtils.GetLastValidationDateOfUrl(url, cachingStore)
                    .ConfigureAwait(false);
                // The cache is cleared unless it was validated after the update. A validation at
                // exactly the update time is also cleared.
                if (apiLastValidationDate <= Configuration.LastUpdate)
                {
                    logger.Log(LogLevel.Information, $"Forcing validation of {url} following a DataProvider update");
                    await CachingStoreUtils.ClearCacheForUrl(url, cachingStore).ConfigureAwait(false);
                }
            }
        }
    }
}
