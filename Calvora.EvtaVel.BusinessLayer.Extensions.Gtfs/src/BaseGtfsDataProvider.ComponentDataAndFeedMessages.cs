using CsvHelper;
using CsvHelper.Configuration;
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.Data.Transport;
using Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries;
using Calvora.EvtaVel.BusinessLayer.Transport;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Transport;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs;

public abstract partial class BaseGtfsDataProvider<TransportDataType, TripDataType, RouteDataType, ServiceDisruptionType, MessageDataType> : BaseTransportDataProvider<TransportDataType>
	where TransportDataType : BaseGtfsTransportData<RouteDataType, TripDataType, ServiceDisruptionType, MessageDataType>
	where TripDataType : GtfsTripData, new()
	where RouteDataType : GtfsRouteData<TripDataType>, new()
	where ServiceDisruptionType : GtfsServiceDisruption, new()
	where MessageDataType : GtfsTransportMessage, new()
{
	public override async Task<TransportComponentData> GetDataForComponentAsync(TransportComponent component)
	{
		knownStops.AddRange(component.StopsFilters);

		var gtfsManagers = (await GetGtfsManagers().ConfigureAwait(false));

		var csd = new TransportComponentData(component)
		{
			LastUpdate = DateTimeOffset.Now,
			ScheduleStartTime = DateTimeOffset.MinValue,
			ScheduleEndTime = DateTimeOffset.MinValue
		};

		// Returns before any session opens, with start and end left at MinValue.
		if (!gtfsManagers.Any()) //Nothing to do here
		{
			logger.Log(LogLevel.Warning, "Could not generate scheduled data because the required files are not available");
			return csd;
		}

		var gtfsData = gtfsManagers.Select(m => (manager: m, data: m.StartSession())).ToList();

		var now = CurrentTime;

		var date = now.Date;

		GtfsTripOccurence? next, last;

		try
		{
			if (component.UseServiceDay)
			{
				for (var current = date.Date.AddDays(-departureDateBuffer); current <= date;)
				{
					var isToday = current.Date == date;

					next = last = null;

					try
					{
						foreach (var (_, data) in gtfsData)
						{
							var searchResult = data.GetTripsForServiceDay(new ServiceDayTripsRequest(current, component.StopsFilters, component.RoutesFilters), departureDateBuffer).ToList();
							var furthestAway = searchResult.LastOrDefault();
							var reallyLast = furthestAway?.LastTripOfSchedule == true && assumeLastStopNoPickup ? searchResult.LastOrDefault(r => r.StopSequence != r.TripLastStopSequence) : furthestAway;

							var soonest = searchResult.FirstOrDefault(r => r.ArrivalTime > now);

							if (soonest != null)
							{
								var nextTripInMinutes = (int)(soonest.ArrivalTime - now).TotalMinutes;

								// A NextTripIn of zero or less counts as unset; otherwise the
								// smallest value across managers wins. The int cast truncates, so
								// 90 s becomes 1.
								csd.NextTripIn = csd.NextTripIn > 0 ? Math.Min(nextTripInMinutes, csd.NextTripIn) : nextTripInMinutes;
							}

							var s = searchResult.FirstOrDefault();
	
							if (s != null && (next == null || s.DepartureTime < next.DepartureTime)) {
								next = s;
							}

							if ((reallyLast != null && last == null || reallyLast != null && last != null && reallyLast.DepartureTime > last.DepartureTime))
							{
								last = reallyLast;
							}
						}

						// Skips an earlier service day whose last trip plus AfterLastTrips is
						// already past, so its window is not kept.
						if (!isToday && last != null && last.DepartureTime.AddMinutes(component.AfterLastTrips) < now) //todays stuff from yesterday are over
						{
							continue;
						}

						// A day whose first trip is still ahead does not replace the window of an
						// earlier service day that is still running. Its end plus AfterLastTrips
						// must already be behind the current time first.
						if (next is { DepartureTime: var departureTime } && departureTime > now && csd.ScheduleEndTime.AddMinutes(component.AfterLastTrips) > now)
						{
							continue;
						}

						if (next != null)
						{
							csd.ScheduleStartTime = next.DepartureTime;
						}

						if (last != null)
						{
							csd.ScheduleEndTime = last.DepartureTime;
						}
					}
					finally
					{
						// The day advances here, in finally, so that the continue statements above
						// still move on to the next service day instead of looping on the same
						// one.
						current = current.AddDays(1);
					}
				}
			}
			else
			{
				GtfsTripOccurence? lastTrip = null, nextTrip = null;
				// Scans from departureDateBuffer days before to departureDateBuffer + 1 days
				// after, so trips of neighbouring service days count toward the last and next
				// trip.
				for (var current = date.Date.AddDays(-departureDateBuffer); current <= date.Date.AddDays(departureDateBuffer + 1); current = current.AddDays(1))	
				{
					foreach (var t in gtfsData)
					{
						var searchResult = t.data.GetTripsForServiceDay(new ServiceDayTripsRequest(current, component.StopsFilters, component.RoutesFilters), departureDateBuffer).ToList();

						foreach (var trip in searchResult)
						{
							if (trip.DepartureTime <= now && (lastTrip == null || trip.DepartureTime > lastTrip.DepartureTime))
							{
								lastTrip = trip;
							}

							if (trip.DepartureTime > now && (nextTrip == null || trip.DepartureTime < nextTrip.DepartureTime))
							{
								nextTrip = trip;
							}
						}
					}
				}

				if (nextTrip != null)
				{
					var nextTripInMinutes = (int)(nextTrip.ArrivalTime - now).TotalMinutes;

					csd.NextTripIn = csd.NextTripIn > 0 ? Math.Min(nextTripInMinutes, csd.NextTripIn) : nextTripInMinutes;
				}

				if (lastTrip != null && nextTrip != null)
				{
					var soonestInMinutes = (nextTrip.DepartureTime - now).TotalMinutes;
					var afterLastTrip = now >= lastTrip.DepartureTime.AddMinutes(component.AfterLastTrips);
					var beforeNextTrip = now < nextTrip.DepartureTime.AddMinutes(-component.BeforeNextTrips);
					var bigEnoughThreshold = soonestInMinutes > component.Threshold;

					// Inactive only when all three hold. For example, last trip at 22:00 with
					// AfterLastTrips 30, now 23:00, next trip at 05:00 with BeforeNextTrips 15,
					// and Threshold 60 gives a 360-minute gap, so the result is false.
					csd.HasActiveTrips = !(afterLastTrip && beforeNextTrip && bigEnoughThreshold);
				}
				else
				{
					// Without both a past trip and a coming trip, there is no service.
					csd.HasActiveTrips = false;
				}
			}
		}
		finally
		{
			foreach (var (_, data) in gtfsData)
			{
				data.Dispose();
			}
		}

		if (component.UseServiceDay)
		{
			if (csd.ScheduleStartTime == DateTimeOffset.MinValue || csd.ScheduleEndTime == DateTimeOffset.MinValue)
			{
				csd.HasActiveTrips = false;
			}
			else
			{
				// Active from BeforeNextTrips minutes before the start until AfterLastTrips
				// minutes after the end, with the end excluded.
				csd.HasActiveTrips = CurrentTime >= csd.ScheduleStartTime.AddMinutes(-csd.Component.BeforeNextTrips) && CurrentTime < csd.ScheduleEndTime.AddMinutes(csd.Component.AfterLastTrips);
			}
		}

		// Outside the allowed closing window, the component is always reported as active.
		if (!csd.HasActiveTrips && !IsWithinAllowedClosingWindow(CurrentTime, component.StartAllowedClosingTime, component.EndAllowedClosingTime))
		{
			csd.HasActiveTrips = true;
		}

		return csd;
	}

	private async Task<TransitRealtime.FeedMessage?> GetFeedMessageAsync(Func<HttpRequestMessage?> getRequest, TransportClip transportClip)
	{
		var request = getRequest();

		if (request == null)
		{
			return null;
		}

		var cacheKey = request.RequestUri?.ToString();

		var shouldPersistData = persistGtfsRTDataForXSeconds > 0;

		TransitRealtime.FeedMessage? data;

		try
		{
			try
			{
				if (reuseGtfsRTData)
				{
					await FeedMessageLock.EnterLockAsync(cacheKey);
					// A clip refreshing every 30 s reuses only entries younger than 28 s, so the
					// entry stored on its previous tick is refetched. Rates of 2 or less give 0,
					// so there is no reuse.
					var refreshRate = Math.Max(0, transportClip.RefreshRate - RefreshRateBufferSeconds);

					if (!string.IsNullOrEmpty(cacheKey) && transportClip.RefreshRate > 0 &&
						_feedMessageCache.TryGetValue(cacheKey, out var cacheEntry))
					{
						var staleness = timeProvider.GetUtcNow() - cacheEntry.timeCreated;

						if (staleness.TotalSeconds < refreshRate)
						{
							var age = timeProvider.GetUtcNow() - cacheEntry.timeCreated;

							// The request was never sent, so it is disposed here.
							request.Dispose();

							logger?.Log(LogLevel.Information,
								"Using cached feed message for {cacheKey} from {staleness}ms ago", cacheKey,
								Math.Round(age.TotalMilliseconds));

							// Returning from inside the try still runs the finally block, so the
							// lock is released.
							return cacheEntry.Message;
						}
					}
				}

				if (shouldPersistData && !reuseGtfsRTData)
				{
					await FeedMessageLock.EnterLockAsync(cacheKey);
				}

				data = await DownloadFeedMessage(request).ConfigureAwait(false);

				if (!string.IsNullOrEmpty(cacheKey) && (shouldPersistData || reuseGtfsRTData))
				{
					_feedMessageCache.AddOrUpdate(cacheKey, (data, timeProvider.GetUtcNow(), data.Header.Timestamp), (_, cached) => cached with { Message = data, timeCreated = timeProvider.GetUtcNow(), size = data.Header.Timestamp });
				}
			}
			catch (Exception)
			{
				if (!shouldPersistData || !_feedMessageCache.TryGetValue(cacheKey, out var cache))
				{
					throw;
				}

				// Age is measured from the feed header timestamp in Unix seconds, not from the
				// fetch time. With persistGtfsRTDataForXSeconds at 120, a header 100 s old is
				// served and one 120 s old is rethrown.
				var cacheAge = timeProvider.GetUtcNow() - DateTimeOffset.FromUnixTimeSeconds((long)cache.size);

				if (cacheAge.TotalSeconds >= persistGtfsRTDataForXSeconds)
				{
					throw;
				}

				logger?.Log(LogLevel.Information, "Unable to retrieve data from Gtfs Rt provider for transport clip {clip.id}, using cached data", transportClip.Id);

				data = cache.Message;
			}
		}
		finally
		{
			// One feed message per cache key — without this, every service running
			// the job opens its own connection to the GTFS-RT provider, all racing
			// the same refresh tick. With it, the first fetcher takes the lock,
			// downloads + caches; the rest wait, exit, and re-read the (now fresh)
			// cache.

			if (shouldPersistData || reuseGtfsRTData)
			{
				await FeedMessageLock.ExitLockAsync(cacheKey);
				EvictStaleFeedMessageCacheEntries(persistGtfsRTDataForXSeconds, timeProvider);
			}
		}

		return data;
	}

#if OTHER_VARIANT // another variant of this method, built on types this tree lacks; not compiled
	private async Task<GtfsManager?> _LoadGtfsManager(string url,
		string? etag = null, string? cacheKey = null)
	{
		using var streamWithStatus = await DownloadFromFileServer(url, etag).ConfigureAwait(false);

		bool needsParsing;

		if (streamWithStatus.Data == null)
		{
			return null;
		}

		// Only a modified download is parsed; otherwise the result is null while the ETag is still
		// recorded.
		needsParsing = streamWithStatus.Modified;

		if (!string.IsNullOrEmpty(cacheKey) && streamWithStatus.ETag is { Length: > 0 } eTag)
		{
			var headers = new List<KeyValuePair<string, string>>();

			if (HeadersCache.TryGetValue(cacheKey, out  var kv))
			{
				headers = kv.headers;
			}

			// The ETag entry is replaced case-insensitively, and other cached headers are kept.
			var existingIndex = headers.FindIndex(k => string.Equals(k.Key, HttpResponseHeader.ETag.ToString(), StringComparison.OrdinalIgnoreCase));

			if (existingIndex >= 0)
			{
				headers[existingIndex] = new(HttpResponseHeader.ETag.ToString(), eTag);
			}
			else
			{
				headers.Add(new(HttpResponseHeader.ETag.ToString(), eTag));
			}
			
			HeadersCache[cacheKey] = new(headers, timeProvider.GetUtcNow().ToUniversalTime());
		}

		await using var uncompressed = needsParsing ? new GZipStream(streamWithStatus.Data, CompressionMode.Decompress) : null;
		await using var mem = needsParsing ? new MemoryStream() : null;
		if (needsParsing) 
		{
			// The whole feed is decompressed into memory and rewound so parsing starts at the
			// first byte.
			await uncompressed!.CopyToAsync(mem!).ConfigureAwait(false);
			 
				mem!.Position = 0;
		}

		await using var dataStream = needsParsing ? mem : null;

		var result = needsParsing && dataStream != null ? ParseGtfsManager(dataStream, url) : null;

		#pragma warning disable CA2012
		var tasks = new[] { streamWithStatus.Data.DisposeAsync(), uncompressed?.DisposeAsync() ?? ValueTask.CompletedTask, mem?.DisposeAsync() ?? ValueTask.CompletedTask, dataStream?.DisposeAsync() ?? ValueTask.CompletedTask };
		#pragma warning restore CA2012

		await Task.WhenAll(tasks.Select(t => t.AsTask())).ConfigureAwait(false);

		return result;
	}
#endif
}
