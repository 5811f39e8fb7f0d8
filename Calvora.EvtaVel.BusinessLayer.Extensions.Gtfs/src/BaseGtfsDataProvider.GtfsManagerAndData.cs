/*
 * Loads and caches the parsed GTFS timetable, and builds transport data for a clip from live
 * GTFS-realtime feeds. GetGtfsManagerAsync holds a per-key lock while it reads the memory cache
 * and fetches the zip through the caching store. It then either reuses the cached manager or
 * parses a new one and caches it for fifteen minutes, and it updates the shared currentTimezone
 * from the result. GetDataAsync refills the shared currentLiveData list with fresh realtime
 * entities from two feeds and passes that list to GetData, so the list holds only the latest
 * call's entities.
 */
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.Caching;
using Calvora.EvtaVel.BusinessLayer.Data.Transport;
using Calvora.EvtaVel.Playlist.Clips;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using TransitRealtime;
using Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries;
using static Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsManager;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs
{
    public abstract partial class BaseGtfsDataProvider<TransportDataType, TripDataType, RouteDataType, ServiceDisruptionType, MessageDataType> 
        : BaseTransportDataProvider<TransportDataType> where TransportDataType : BaseGtfsTransportData<RouteDataType, TripDataType, ServiceDisruptionType, MessageDataType>
        where TripDataType : GtfsTripData, new()
        where RouteDataType : GtfsRouteData<TripDataType>, new() 
        where ServiceDisruptionType: GtfsServiceDisruption, new() 
        where MessageDataType: GtfsTransportMessage, new()
    {
        internal async Task<GtfsManager> GetGtfsManagerAsync(string cacheKey, string url, string etag)
        {
            GtfsManager gtfsManager = null;
            StreamWithStatus zipStream = null;

            // The lock is taken per cache key before the try block, and the finally below releases
            // it on every exit, including the early return of a cached manager.
            await GtfsLock.EnterLockAsync(cacheKey).ConfigureAwait(false);

            List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();

            // A stored ETag is sent as If-Match: a weak tag such as W/"x" is passed unchanged,
            // while a bare value such as abc is sent quoted as "abc".
            if (!string.IsNullOrEmpty(etag))
            {
                headers.Add(new KeyValuePair<string, string>("If-Match",
                    etag.StartsWith("W/")
                        ? etag
                        : $"\"{etag}\""));
            }

            try
            {
                try {
                    // A failed cache read is logged and rethrown, so the caller sees the original
                    // exception and no download is attempted.
                    gtfsManager = await cachingStore.GetObjectAsync<GtfsManager>(cacheKey, CachingDestination.Memory).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    logger.Log(Microsoft.Extensions.Logging.LogLevel.Error, ex, "Failed to load the manager");
                    throw;
                }

                try
                {
                    await ValidateCacheValidityForUrl(url).ConfigureAwait(false);
                    // Without a configured daily download time, the zip is refreshed by the update
                    // frequency; otherwise it is fetched by the daily-update helper.
                    if(string.IsNullOrEmpty(zipDownloadTimeOfDay))
                    {
                        zipStream = await CachingStoreUtils.GetFileStreamAsync(url, cachingStore, httpClient, logger, gtfsFileUpdateFrequency, headerParams: headers).ConfigureAwait(false);
                    }
                    else
                    {
                        zipStream = await CachingStoreUtils.GetFileStreamDailyUpdateAsync(url, gtfsFileTimeOfDay, cachingStore, httpClient, logger, headerParams: headers).ConfigureAwait(false);
                    }
                    

                    // A missing stream becomes an exception carrying its status, which the catch
                    // below logs and rethrows.
                    if (zipStream.Stream == null)
                    {
                        throw new InvalidOperationException($"Could not get GTFS zip stream: {zipStream.Status}");
                    }
                }
                catch(Exception ex)
                {
                    logger.Log(Microsoft.Extensions.Logging.LogLevel.Error, ex, "Failed to load GTFS zip");
                    throw;
                }


                // The cached manager is reused only when the zip is not newly downloaded and the
                // manager's FromDate is yesterday; a new zip or a new day forces a reparse.
                if (gtfsManager != null && (zipStream == null || zipStream.Status != StreamStatus.NEW) && gtfsManager.FromDate == CurrentTime.Date.AddDays(-1))
                {
                    return gtfsManager;
                }

                // A limit of zero or less turns the size check off.
                if(GtfsFileSizeLimit > 0 && zipStream.Stream.Length > GtfsFileSizeLimit)
                {
                    throw new InvalidOperationException($"GTFS zip file is over the limit: {zipStream.Stream.Length}/{GtfsFileSizeLimit}");
                }

                await cachingStore.TryRemoveKeyAsync(cacheKey).ConfigureAwait(false);
                gtfsManager = new GtfsManager(logger);

                // The parsed window runs from departureDateBuffer days before today to tomorrow;
                // with a buffer of 2 on the 10th, that is the 8th through the 11th.
                await gtfsManager.ParseGtfsDataAsync(zipStream.Stream, CurrentTime.Date.AddDays(-departureDateBuffer), CurrentTime.Date.AddDays(1)).ConfigureAwait(false);
                await cachingStore.PutAsync(cacheKey, gtfsManager, new CachingOptions(CachingDestination.Memory, DateTimeOffset.Now, TimeSpan.FromMinutes(15))).ConfigureAwait(false);

            }
            finally
            {
                await GtfsLock.ExitLockAsync(cacheKey).ConfigureAwait(false);
                //There is no need to keep the whole zip file in memory, so it is disposed.
                zipStream?.Dispose();

                // The timezone is copied from whichever manager is returned, cached or newly
                // parsed.
                if (gtfsManager?.Timezone != null)
                {
                    currentTimezone = gtfsManager.Timezone;
                }

            }

            return gtfsManager;
        }

        internal async Task<TransportDataType> GetDataAsync(TransportClip transportClip, IServiceProvider serviceProvider)
        {
            // Entities from the previous call are dropped before the two feeds are read.
            currentLiveData.Clear();

            var feedMessage = await GetFeedMessageAsync(GetBaseLiveDataRequest, transportClip).ConfigureAwait(false);
            var feedVehiclePositions = await GetFeedMessageAsync(GetBaseLiveDataVehiclePositionsRequest, transportClip).ConfigureAwait(false);

            // The freshness window is persistGtfsRTDataForXSeconds but never under 2 seconds: a
            // setting of 0 gives 2, and a setting of 30 gives 30.
            var maxDiffSeconds = Math.Max(persistGtfsRTDataForXSeconds, 2);

            TransitRealtime.FeedMessage processFeedMessage(FeedMessage message)
            {
                if (message != null)
                {
                    // A feed counts only if its header timestamp is within the window of now, in
                    // either direction, and it is a full dataset; a message stamped 5 seconds ago
                    // with a 30-second window is kept, and an incremental one never is.
                    if (Math.Abs(timeProvider.GetUtcNow().Subtract(DateTimeOffset.FromUnixTimeSeconds((long)message.Header.Timestamp)).TotalSeconds) < maxDiffSeconds
                        && message.Header.incrementality == FeedHeader.Incrementality.FullDataset)
                    {
                        //Add if data is fresh enough
                        currentLiveData.AddRange(message.Entities);
                    }
                }

                return message;
            }

            processFeedMessage(feedMessage);
            processFeedMessage(feedVehiclePositions);

            // GetData receives the shared list, which is empty when both feeds are missing or
            // stale.
            return await GetData(transportClip, serviceProvider, currentLiveData).ConfigureAwait(false);
        }
    }
}
