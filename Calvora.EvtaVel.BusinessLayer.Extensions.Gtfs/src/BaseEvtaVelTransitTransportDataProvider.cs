/*
 * Builds GTFS schedule managers and service URLs for a transit service that identifies stops and
 * routes as "provider:code" strings. The service address and the data-provider id list come from
 * configuration, and the known stops are split into parallel code and provider lists for the query
 * strings. GetGtfsManagers fetches the import list, walks it per provider with the highest ids
 * first, and subtracts the days already claimed by that provider's earlier-kept managers from each
 * import's date range. It then merges the leftover pieces and loads one manager per import that
 * still has uncovered, unexpired days. Calls for the same configuration id run under a shared
 * static lock.
 */
using Calvora.Common;
using Calvora.Common.Logging;
using Calvora.Common.Scheduler;
using Calvora.Common.Threading;
using Calvora.EvtaVel.BusinessLayer.Caching;
using Calvora.EvtaVel.BusinessLayer.Scheduler;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Transport;
using Calvora.EvtaVel.Transit;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Runtime.ExceptionServices;
using System.Text.Json;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs;

public abstract class BaseEvtaVelTransitTransportDataProvider<TransportDataType, TripDataType, RouteDataType, ServiceDisruptionType, MessageDataType>
    : BaseGtfsDataProvider<TransportDataType, TripDataType, RouteDataType, ServiceDisruptionType, MessageDataType>
    where TransportDataType : BaseGtfsTransportData<RouteDataType, TripDataType, ServiceDisruptionType, MessageDataType>
    where TripDataType : GtfsTripData, new()
    where RouteDataType : GtfsRouteData<TripDataType>, new()
    where ServiceDisruptionType : GtfsServiceDisruption, new()
    where MessageDataType : GtfsTransportMessage, new()
{
    public BaseEvtaVelTransitTransportDataProvider(
        HttpClient httpClient, 
        ICachingStore cachingStore, 
        ICalvoraLogger logger, 
        ExternalDataUpdateTracker externalDataUpdateTracker = null, 
        IScheduler scheduler = null)
        : base(httpClient, cachingStore, logger, externalDataUpdateTracker, scheduler)
    {
    }

    protected const string SERVICE_URL = "ServiceUrl";
    /// <summary>
    /// Recomputed on every access: the query string and trailing slashes are cut off, so
    /// "base/api/?x=1" becomes "base/api". It is null when the key is not configured.
    /// </summary>
    protected string serviceUrl
    {
        get
        {
            var cv = Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == SERVICE_URL);
            if (cv == null)
                return null;

            return cv.Value.Split('?').FirstOrDefault().TrimEnd('/');
        }
    }

    protected const string TRANSPORT_DATAPROVIDERS_IDS = "TransportDataProvidersIds";
    /// <summary>
    /// Parses a comma-separated value such as "3,7" into [3, 7]; a non-numeric entry makes
    /// int.Parse throw FormatException. It is null when the key is absent.
    /// </summary>
    protected List<int> dataProviders
    {
        get
        {
            var cv = Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == TRANSPORT_DATAPROVIDERS_IDS);
            if (cv == null)
                return null;

            return cv.Value.Split(',').Select(d => int.Parse(d)).ToList();
        }
    }

    /// <summary>
    /// Returns two lists kept index-aligned, so stopCodes[i] belongs to stopDataProviderIds[i]. The
    /// filter compares text, so with filter 12 the stop "12:A5" is kept but "012:A5" is not.
    /// </summary>
    protected (List<string>, List<string>) GetSplittedStops(int? dataProviderFilter = null)
    {
        var stopCodes = new List<string>();
        var stopDataProviderIds = new List<string>();
        foreach (var item in GetKnownStops())
        {
            var (stopCode, dataProvider) = GetSplittedStop(item);

            if (dataProviderFilter != null && dataProvider != dataProviderFilter.ToString())
                continue;

            stopDataProviderIds.Add(dataProvider);
            stopCodes.Add(stopCode);
        }
        return (stopCodes, stopDataProviderIds);
    }

    /// <summary>
    /// Splits at the first ':' only: "12:A:5" gives ("A:5", "12"). Every stop string must contain
    /// ':', because with IndexOf at -1 the second Substring gets a negative length and throws.
    /// </summary>
    protected (string, string) GetSplittedStop(string stopWithDataProvider)
    {
        var separatorIndex = stopWithDataProvider.IndexOf(':');
        var stopCode = stopWithDataProvider.Substring(separatorIndex + 1);
        var dataProvider = stopWithDataProvider.Substring(0, separatorIndex);
        return (stopCode, dataProvider);
    }

    /// <summary>
    /// Returns null when there is no service URL, no known stops, or no stop for this provider.
    /// GetGtfsManagers skips the import in that case.
    /// </summary>
    protected string GetUrlToZipFileForImportId(int dataProviderId, string importId)
    {
        if (string.IsNullOrEmpty(serviceUrl))
            return null;

        if (!GetKnownStops().Any())
            return null;

        var (stops, dataProviders) = GetSplittedStops(dataProviderFilter: dataProviderId);

        if (!stops.Any())
            return null;

        return $"{serviceUrl}/Schedule/GetGtfsForStops?stops={string.Join(',', stops)}&dataproviders={string.Join(',', dataProviders)}&importId={importId}";
    }

    /// <summary>
    /// Unlike the schedule URL, this uses every known stop unfiltered, so the pairs for all
    /// providers go in one real-time request.
    /// </summary>
    protected override string urlToPbFile
    {
        get
        {
            if (string.IsNullOrEmpty(serviceUrl))
                return null;

            if (!GetKnownStops().Any())
                return null;

            var (stops, dataProviders) = GetSplittedStops();
            return $"{serviceUrl}/RealTime/GetRealTimeForStops?stops={string.Join(',', stops)}&dataproviders={string.Join(',', dataProviders)}";
        }
    }

    /// <summary>
    /// Key keeps the full "provider:code" id and Code keeps only the part after the first ':'; an
    /// id with no ':' gives IndexOf -1 + 1 = 0, so Code is the whole id.
    /// </summary>
    public override async Task<IEnumerable<IStop>> GetStops(IServiceProvider serviceProvider)
    {
        if (string.IsNullOrEmpty(serviceUrl))
            return null;

        var url = serviceUrl + "/Schedule/GetStopsForDataProviders?dataproviders=" + string.Join(',', dataProviders);
        return (await httpClient.GetFromJsonAsync<IEnumerable<Calvora.EvtaVel.Transit.Stop>>(url).ConfigureAwait(false))
            .Select(s => new Calvora.EvtaVel.Data.Transport.Stop()
            {
                Key = s.StopId,
                Code = s.StopId.Substring(s.StopId.IndexOf(':') + 1),
                StopName = s.Name
            }).ToList();
    }

    /// <summary>
    /// Uses the same mapping as GetStops: the full id becomes Key, and the text after the first ':'
    /// becomes RouteNumber.
    /// </summary>
    public override async Task<IEnumerable<IRoute>> GetRoutes(IServiceProvider serviceProvider)
    {
        if (string.IsNullOrEmpty(serviceUrl))
            return null;

        var url = serviceUrl + "/Schedule/GetRoutesForDataProviders?dataproviders=" + string.Join(',', dataProviders);
        return (await httpClient.GetFromJsonAsync<IEnumerable<Calvora.EvtaVel.Transit.Route>>(url).ConfigureAwait(false))
            .Select(s => new Calvora.EvtaVel.Data.Transport.Route()
            {
                Key = s.RouteId,
                RouteNumber = s.RouteId.Substring(s.RouteId.IndexOf(':') + 1),
                RouteName = s.LongName
            }).ToList();
    }

    /// <summary>
    /// Static, so it is shared by every instance of the same constructed generic type.
    /// </summary>
    protected static RoundRobinLock serviceLock = new RoundRobinLock(10);
    public override async Task<List<GtfsManager>> GetGtfsManagers()
    {
        // The configuration id is the lock key, so calls for the same configuration are
        // serialized.
        var cacheKey = Configuration.Id.ToString();
        await serviceLock.EnterLockAsync(cacheKey).ConfigureAwait(false);
        // Any failure is stored and rethrown only after the lock is released, with
        // ExceptionDispatchInfo keeping the original stack trace.
        Exception exc = null;
        try
        {
            var managers = new List<GtfsManager>();
            string url = null;
            // These three values mark the slice of managers that belong to the current provider.
            // The slice is contiguous because imports are ordered by provider.
            int? lastCompanyId = null;
            int beginningOfCompany = 0;
            int companiesCount = 0;

            url = $"{serviceUrl}/Imports/GetImportsForDataProviders?dataproviders={string.Join(',', dataProviders)}&v=2&departureDateBuffer={departureDateBuffer}";
            if (overrideCurrentTime != null)
                url += $"&date={overrideCurrentTime.Value.ToString("yyyy-MM-dd")}";

            IEnumerable<ImportInfo> importInfos;
            try
            {
                // With no zipDownloadTimeOfDay, the cached copy is refreshed by
                // gtfsFileUpdateFrequency; otherwise a daily-update fetch keyed on
                // gtfsFileTimeOfDay is used.
                await ValidateCacheValidityForUrl(url).ConfigureAwait(false);
                StreamWithStatus zipFileUrlStatus;
                if (string.IsNullOrEmpty(zipDownloadTimeOfDay))
                    zipFileUrlStatus = await CachingStoreUtils.GetFileStreamAsync(url, cachingStore, httpClient, logger, gtfsFileUpdateFrequency).ConfigureAwait(false);
                else
                    zipFileUrlStatus = await CachingStoreUtils.GetFileStreamDailyUpdateAsync(url, gtfsFileTimeOfDay, cachingStore, httpClient, logger).ConfigureAwait(false);

                // A missing stream becomes an exception that is logged below, rethrown and
                // captured by the outer catch.
                if (zipFileUrlStatus.Stream == null)
                    throw new InvalidOperationException($"Could not get imports: {zipFileUrlStatus.Status}");

                using (zipFileUrlStatus)
                    importInfos = await JsonSerializer.DeserializeAsync<IEnumerable<ImportInfo>>(zipFileUrlStatus.Stream).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                logger.Log(LogLevel.Error, e, "Failed to load GTFS zip");
                throw;
            }

            // Deleted imports are dropped, and within a provider higher ids come first, so they
            // claim their days before lower-id imports do.
            foreach (var importInfo in importInfos.OrderByDescending(i => i.DataProviderId).ThenByDescending(i => i.Id).Where(i => !i.IsDeleted))
            {
                // When the provider changes, the window restarts at the current end of the list
                // with zero managers.
                if (lastCompanyId != importInfo.DataProviderId)
                {
                    lastCompanyId = importInfo.DataProviderId;
                    beginningOfCompany = managers.Count;
                    companiesCount = 0;
                }


                // The usable range is the later start and the earlier end of the data and validity
                // dates: DataFrom day 1, ValidFrom day 5, DataTo day 30 and ValidTo day 25 give
                // day 5 to day 25. Max and Min skip nulls, but .Value throws if both dates of a
                // pair are null.
                var fullValidityRange = new List<(DateTime, DateTime)>()
                    {( new List<DateTime?>() { importInfo.DataFrom, importInfo.ValidFrom }.Max().Value, new List<DateTime?>() { importInfo.DataTo, importInfo.ValidTo }.Min().Value ) };

                // Set as soon as any piece overlaps an existing range; together with an empty
                // remainder, it means earlier managers cover the whole import.
                bool entirelyCovered = false;
                List<(DateTime, DateTime)> currentValidityRange = fullValidityRange;
                // Only managers kept earlier for the same provider are compared.
                for (int latestAddedManagerIndex = beginningOfCompany; latestAddedManagerIndex < beginningOfCompany + companiesCount; latestAddedManagerIndex++)
                {
                    var companyLatestManager = managers[latestAddedManagerIndex];
                    // Each existing range is subtracted in turn from every piece still remaining.
                    foreach (var validityRange in companyLatestManager.ValidityRanges)
                    {
                        var newRange = new List<(DateTime, DateTime)>();
                        foreach (var currentValidity in currentValidityRange)
                        {
                            var start = currentValidity.Item1;
                            var end = currentValidity.Item2;

                            // do we have already have a computed manager which covers this validity range 
                            if (end < validityRange.Item1 || start > validityRange.Item2)
                            {
                                // A piece that does not touch the existing range (ends are
                                // inclusive days) survives unchanged.
                                newRange.Add((start, end));
                                continue;
                            }

                            entirelyCovered = true;
                            // An identical range leaves nothing. Otherwise the parts outside are
                            // kept: piece days 1–30 minus existing days 10–20 leaves days 1–9 and
                            // 21–30, and an existing range that contains the piece leaves nothing.
                            if (!(start == validityRange.Item1 && end == validityRange.Item2))
                            {
                                if (start < validityRange.Item1)
                                    newRange.Add((start, validityRange.Item1.AddDays(-1)));

                                if (end > validityRange.Item2)
                                    newRange.Add((validityRange.Item2.AddDays(1), end));
                            }
                        }
                        currentValidityRange = newRange;
                    }
                }
                // Rejoins pieces that touch, so the manager gets the fewest ranges.
                currentValidityRange = MergeRanges(currentValidityRange);
                if (!currentValidityRange.Any() && entirelyCovered) // previous managers already cover this import entirely
                    continue;

                // skip managers whose validity ended before the departure date buffer
                if (currentValidityRange.Max(r => r.Item2) < GtfsDateTimeProvider.Now().AddDays(-departureDateBuffer))
                    continue;

                // UniqueIdentifier takes precedence, and the numeric Id is the fallback.
                var importId = importInfo.UniqueIdentifier?.ToString() ?? importInfo.Id.ToString();
                var zipFileUrl = GetUrlToZipFileForImportId(importInfo.DataProviderId, importId);
                if (string.IsNullOrEmpty(zipFileUrl))
                    continue;
                
                // The manager's cache key is derived from the zip URL plus "_Manager", and the
                // import's ETag is passed along with it.
                var gtfsManager = await GetGtfsManagerAsync(CachingStoreUtils.CalculateKey(zipFileUrl) + "_Manager", zipFileUrl, importInfo.ETag).ConfigureAwait(false);
                if (gtfsManager != null)
                {
                    // The manager gets only the trimmed ranges, not the import's full range. A
                    // null manager is neither added nor counted.
                    gtfsManager.SetValidity(currentValidityRange);
                    managers.Add(gtfsManager);
                    companiesCount++;
                }
            }
        
            return managers;
        }        
        catch (Exception ex)
        {
            exc = ex;
        }
        finally
        {
            await serviceLock.ExitLockAsync(cacheKey).ConfigureAwait(false);
        }

        if (exc != null)
            ExceptionDispatchInfo.Capture(exc).Throw();

        return null;
    }

    /// <summary>
    /// Sorts the ranges by start and joins ranges that overlap or are adjacent days: (1–9),
    /// (10–15), (20–30) becomes (1–15), (20–30). An empty list is returned as it is.
    /// </summary>
    private List<(DateTime, DateTime)> MergeRanges(List<(DateTime, DateTime)> ranges)
    {
        if (!ranges.Any())
            return ranges;

        ranges = ranges.OrderBy(r => r.Item1).ToList();   // sort rows by starting date

        var merged = new List<(DateTime, DateTime)>();
        var current = ranges[0];
        for (int i = 1; i < ranges.Count; i++)
        {
            var next = ranges[i];
            // Ranges join when the next one starts at most one day after the current end.
            if (current.Item2 >= next.Item1.AddDays(-1))
            {
                current = (current.Item1, new List<DateTime>() { current.Item2, next.Item2 }.Max());
                // Sorting by start means this keeps the earlier start of the two.
                if (current.Item1 != next.Item1)
                {
                    current = (new List<DateTime> { current.Item1, next.Item1 }.Min(), current.Item2);
                }
            }
            else
            {
                merged.Add(current);
                current = next;
            }
        }
        // The last open range is added after the loop, so it is never lost.
        merged.Add(current);
        
        return merged;
    }
}
