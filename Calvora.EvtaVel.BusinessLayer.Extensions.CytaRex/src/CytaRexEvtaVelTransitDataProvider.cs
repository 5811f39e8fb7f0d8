/*
 * Supplies live transit data for transport clips by querying a per-stop HTTP arrivals API and a
 * service-update XML feed. GetLiveData sends one request per matching stop filter and turns each
 * JSON response into route and trip records, with route colours taken from the first GTFS manager.
 * AddServicesOutagesToDataAsync adds disruptions parsed from the cached update feed. A static
 * timestamp of the last API timeout is shared by every instance and suppresses further calls for a
 * back-off window.
 */
using Calvora.Common;
using Calvora.Common.Logging;
using Calvora.Common.Scheduler;
using Calvora.Common.Utils;
using Calvora.EvtaVel.BusinessLayer.Caching;
using Calvora.EvtaVel.BusinessLayer.Data.Transport;
using Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs;
using Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries;
using Calvora.EvtaVel.BusinessLayer.Extensions.CytaRex.Api;
using Calvora.EvtaVel.BusinessLayer.Scheduler;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Transport;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Template;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Xml;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.CytaRex
{
    [DataProviderDefinition("CytaRexEvtaVelTransitDataProvider", "860303c9-b888-46bc-95d1-34f8cd9adfa5", true)]
    public class CytaRexEvtaVelTransitDataProvider : BaseEvtaVelTransitTransportDataProvider<CytaRexTransportData, CytaRexTripData, CytaRexRouteData, CytaRexServiceDisruption, GtfsTransportMessage>
    {
        #region Configuration
        /// <summary>
        /// Key names looked up in Configuration.ConfigurationValues; the properties below match
        /// them exactly and case-sensitively.
        /// </summary>
        private const string API_APP_ID = "ApiAppId";
        private const string API_KEY = "ApiKey";
        private const string API_BASE_URL = "ApiBaseUrl";
        private const string API_VERSION = "ApiVersion";
        private const string NIGHT_STOP_START_TIME = "NightStopStartTime";
        private const string NIGHT_STOP_END_TIME = "NightStopEndTime";
        private const string UPDATES_PIDS_URL = "UpdatesPidsUrl";
        private const string API_TIMEOUT = "ApiTimeout";
        private const string FILE_DOWNLOAD_TIMEOUT = "FileDownloadTimeout";

        /// <summary>
        /// Each property rescans the configuration values on every access, so a changed setting
        /// applies on the next call, and yields null when the key is absent.
        /// </summary>
        private string ApiBaseUrl => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == API_BASE_URL)?.Value;
        private string ApiAppId => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == API_APP_ID)?.Value;
        private string ApiSecret => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == API_KEY)?.Value;
        private TimeSpan NightStopStartTime => StringToTimeOfDay(Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == NIGHT_STOP_START_TIME)?.Value);
        private TimeSpan NightStopEndTime => StringToTimeOfDay(Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == NIGHT_STOP_END_TIME)?.Value);
        private string UpdatesPidsUrl => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == UPDATES_PIDS_URL)?.Value;
        /// <summary>
        /// A missing key falls back to 30 seconds; a non-numeric value makes Convert.ToInt32 throw
        /// a FormatException wherever the property is read.
        /// </summary>
        private int ApiTimeout => Convert.ToInt32(Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == API_TIMEOUT)?.Value ?? "30");
        private int FileDownloadTimeout => Convert.ToInt32(Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == FILE_DOWNLOAD_TIMEOUT)?.Value ?? "30");
        #endregion

        /// <summary>
        /// Static, so a timeout seen by one provider instance holds back API calls from all of them
        /// until ShouldTryRequest allows a retry.
        /// </summary>
        private static DateTimeOffset? lastApiTimeout;


        /// <summary>
        /// The feed URL is turned into a valid file name for use as a cache key.
        /// </summary>
        private string UpdatesPidsFileCacheKey => IoUtils.MakeValidFileName(UpdatesPidsUrl);
        /// <summary>
        /// Arrival times and night-stop checks use this fixed zone rather than the server's local
        /// zone.
        /// </summary>
        protected override TimeZoneInfo TimeZone => TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time");

        public CytaRexEvtaVelTransitDataProvider(
            HttpClient httpClient,
            ICachingStore cachingStore,
            ICalvoraLogger logger,
            ExternalDataUpdateTracker externalDataUpdateTracker = null,
            IScheduler scheduler = null)
            : base(httpClient, cachingStore, logger, externalDataUpdateTracker, scheduler) { }

        /// <summary>
        /// Lists the settings an operator fills in for this provider: the shared base keys first,
        /// then the API, night-stop and service-update keys.
        /// </summary>
        public static IEnumerable<ConfigurationField> GetConfigurationFields()
        {
            return new List<ConfigurationField>()
            {
                new ConfigurationField() {
                    FieldType = DynamicFieldType.Text,
                    KeyName = SERVICE_URL
                },
                new ConfigurationField() {
                    FieldType = DynamicFieldType.Text,
                    KeyName = TRANSPORT_DATAPROVIDERS_IDS
                },
                new ConfigurationField() {
                    FieldType = DynamicFieldType.Text,
                    KeyName = GTFS_UPDATE_FREQUENCY
                },
                new ConfigurationField() {
                    FieldType = DynamicFieldType.Text,
                    KeyName = ZIP_DOWNLOAD_TIME_OF_DAY
                },
                new ConfigurationField() {
                    FieldType = DynamicFieldType.Number,
                    KeyName = DELAYS_BUFFER,
                    AllowNegativeValue = false
                },
                new ConfigurationField()
                {
                    FieldType = DynamicFieldType.Text,
                    KeyName = API_BASE_URL
                },
                new ConfigurationField()
                {
                    FieldType = DynamicFieldType.Text,
                    KeyName = API_APP_ID
                },
                new ConfigurationField()
                {
                    FieldType = DynamicFieldType.Text,
                    KeyName = API_KEY
                },
                new ConfigurationField()
                {
                    FieldType = DynamicFieldType.Text,
                    KeyName = NIGHT_STOP_START_TIME
                },
                new ConfigurationField()
                {
                    FieldType = DynamicFieldType.Text,
                    KeyName = NIGHT_STOP_END_TIME
                },
                new ConfigurationField()
                {
                    FieldType = DynamicFieldType.Text,
                    KeyName = UPDATES_PIDS_URL
                }
            };
        }

        /// <summary>
        /// A blank URL yields null, which AddServicesOutagesToDataAsync treats as "no disruptions"
        /// rather than as an error.
        /// </summary>
        protected async Task<StreamWithStatus> GetUpdatesPidsFileStream()
        {
            if (string.IsNullOrEmpty(UpdatesPidsUrl))
                return null;

            return await GetFileStream(UpdatesPidsFileCacheKey, UpdatesPidsUrl).ConfigureAwait(false);
        }

        private async Task<StreamWithStatus> GetFileStream(string key, string url)
        {
            // The cache entry for the URL is checked before it is read, so the fetch below works
            // from a validated entry.
            await ValidateCacheValidityForUrl(url).ConfigureAwait(false);
            return await CachingStoreUtils.GetFileStreamAsync(url, cachingStore, httpClient, logger, null, null, null).ConfigureAwait(false);
        }

        /// <summary>
        /// Handles windows that cross midnight: with start 22:00 and end 05:00, the end is earlier,
        /// so 23:00 and 04:59 match but 12:00 does not. With start 01:00 and end 04:00, only times
        /// from 01:00 up to, but not including, 04:00 match.
        /// </summary>
        private bool UseNightStop(DateTime referenceDate)
        {
            var now = referenceDate.TimeOfDay;
            var nightStopStartTime = NightStopStartTime;
            var nightStopEndTime = NightStopEndTime;

            if (nightStopEndTime < nightStopStartTime)
                return now >= nightStopStartTime || now < nightStopEndTime;

            return now >= nightStopStartTime && now < nightStopEndTime;
        }

        /// <summary>
        /// Back-off after a timeout. With a threshold of 30 seconds, requests stay blocked until
        /// more than 120 seconds have passed since lastValue. A null value means no recent timeout,
        /// so a request is always allowed.
        /// </summary>
        private bool ShouldTryRequest(DateTimeOffset? lastValue, int threshold)
        {
            if (lastValue.HasValue)
            {
                return DateTimeOffset.Now.Subtract(lastValue.Value).TotalSeconds > (threshold * 4);
            }

            return true;
        }

        /// <summary>
        /// Returns one route entry per trip, or per destination group when grouping by route.
        /// Failures inside the main block are rethrown as TransportDataProviderLiveDataException,
        /// and any error body is passed to OnRequestFailed first.
        /// </summary>
        protected override async Task<CytaRexTransportData> GetLiveData(TransportClip transportClip, IServiceProvider serviceProvider)
        {
            // This check sits outside the try block, so the skip exception reaches the caller
            // unwrapped.
            if (!ShouldTryRequest(lastApiTimeout, ApiTimeout))
            {
                throw new DataProviderException("Skipping api call because it has already timedout", false);
            }

            HttpResponseMessage response = null;
            Uri requestUri = null;
            CytaRexTransportData data = new CytaRexTransportData(transportClip);

            try
            {
                var gtfsManagers = await GetGtfsManagers().ConfigureAwait(false);
                // First() throws if no GTFS manager is configured; that exception is wrapped by
                // the outer catch.
                var gtfsManager = gtfsManagers.First();

                foreach (var routeAndStopValue in transportClip.StopsFilters)
                {
                    string route = null;
                    string stop = null;

                    (stop, route) = GetSplittedStop(routeAndStopValue);

                    // Only stop filters whose route part equals the string form of the first data
                    // provider are queried; the others are skipped.
                    if (route != dataProviders.First().ToString())
                    {
                        continue;
                    }

                    // Stays zero until a request completes, so arrival times are only corrected
                    // once the call has been timed.
                    var opsOffset = TimeSpan.Zero;
                    PidApiResponse routesAPIResponse = null;

                    try
                    {
                        // An invalid URL raises a DataProviderException, which the inner catches
                        // do not handle, so it goes straight to the outer wrapper.
                        if (!Uri.TryCreate(ApiBaseUrl, UriKind.Absolute, out var uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                        {
                            throw new DataProviderException("The ApiBaseUrl configuration is not a valid URL");
                        }

                        // The timer covers URL building, the request and deserialization. Its
                        // elapsed time is later subtracted from every arrival prediction.
                        var opsTimer = Stopwatch.StartNew();

                        var builder = new UriBuilder(uri);

                        // An empty parsed collection URL-encodes its values in ToString. Assigning
                        // it to builder.Query replaces any query string already in ApiBaseUrl.
                        var queryValues = HttpUtility.ParseQueryString(string.Empty);
                        queryValues["format"] = "json";
                        queryValues["bsi"] = stop;
                        queryValues["appID"] = ApiAppId;
                        queryValues["apiKey"] = ApiSecret;

                        builder.Query = queryValues.ToString();

                        requestUri = builder.Uri;

                        // HTTP/2 is requested, and the token below bounds the send to ApiTimeout
                        // seconds.
                        using (var request = new HttpRequestMessage(HttpMethod.Get, requestUri)
                        {
                            Version = new Version(2, 0)
                        })
                        using (var cancellationTokenSource = new CancellationTokenSource())
                        {
                            // When this deadline passes, SendAsync is cancelled, which surfaces as
                            // the TaskCanceledException handled below.
                            cancellationTokenSource.CancelAfter(TimeSpan.FromSeconds(ApiTimeout));

                            response = await httpClient.SendAsync(request, cancellationTokenSource.Token).ConfigureAwait(false);
                        }
                        // Any send that returns a response clears the shared back-off, even when
                        // the status code is an error.
                        lastApiTimeout = null;

                        // Response is still assigned here, so the outer catch can read the error
                        // body and pass it to OnRequestFailed.
                        if (!response.IsSuccessStatusCode)
                        {
                            throw new DataProviderException($"An error has occured while calling the api {response.StatusCode} {response.ReasonPhrase}");
                        }

                        using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                        using (var sr = new StreamReader(stream))
                        using (JsonReader myReader = new JsonTextReader(sr))
                        {
                            JsonSerializer serializer = new JsonSerializer();
                            routesAPIResponse = serializer.Deserialize<PidApiResponse>(myReader);
                        }

                        opsTimer.Stop();
                        opsOffset = opsTimer.Elapsed;
                    }
                    catch (TaskCanceledException)
                    {
                        // Recording the time starts the back-off that ShouldTryRequest enforces
                        // for later calls.
                        lastApiTimeout = DateTimeOffset.Now;
                        throw new DataProviderException($"A timeout has occured while calling the api");
                    }
                    catch (HttpRequestException e)
                    {
                        throw new DataProviderException("Failed to call the api", e);
                    }

                    if (routesAPIResponse == null)
                    {
                        throw new DataProviderException("Empty response from api");
                    }

                    // GroupBy is stored numerically and read as flags, so other flag bits do not
                    // affect this test.
                    bool groupByRoute = ((TransportClipGroupByFlags)transportClip.GroupBy).HasFlag(TransportClipGroupByFlags.GroupByRoute);

                    foreach (var apiRoute in routesAPIResponse.Routes)
                    {
                        // Trips in a route are split by destination, so each destination gets its
                        // own trips and, when grouping, its own route entry.
                        foreach (var apiTrips in apiRoute.Trips.GroupBy(t => t.TripDestination))
                        {
                            CytaRexRouteData ocRouteData = null;

                            if (groupByRoute)
                            {
                                ocRouteData = CreateRouteDataAndUpdateData(gtfsManager, routesAPIResponse, apiRoute);
                            }

                            // NextTripsCount limits the trips considered per destination before
                            // the MinutesBeforeNextTrips filter, so fewer trips may survive.
                            foreach (var apiTrip in apiTrips.Take(transportClip.NextTripsCount))
                            {
                                if (!groupByRoute)
                                {
                                    ocRouteData = CreateRouteDataAndUpdateData(gtfsManager, routesAPIResponse, apiRoute);
                                }

                                // Predicted minutes minus the time the request took, rounded. For
                                // example, 7 minutes with a 45-second call gives 7 − 0.75 = 6.25,
                                // which rounds to 6.
                                int timeToArrive = (int)Math.Round(apiTrip.AdjustedScheduleTime - opsOffset.TotalMinutes);

                                if (timeToArrive <= transportClip.MinutesBeforeNextTrips)
                                {
                                    // The arrival time adds the predicted minutes to CurrentTime
                                    // and removes the request duration, matching TimeToArrive. A
                                    // positive adjustment age marks the trip as live; zero or
                                    // negative marks it as scheduled.
                                    var tripData = new CytaRexTripData
                                    {
                                        Id = apiTrip.TripId,
                                        IsLive = true,
                                        TimeToArrive = timeToArrive,
                                        ArrivalDateTime = CurrentTime.AddMinutes(apiTrip.AdjustedScheduleTime).Subtract(opsOffset).DateTime,
                                        TripScheduleType = Convert.ToDecimal(apiTrip.AdjustmentAge, CultureInfo.InvariantCulture) > 0 ? TripScheduleType.Live : TripScheduleType.Scheduled, // 1 = "real-time adjusted time" / 2 = "scheduled time"
                                        Destination = apiTrip.TripDestination,
                                        TripAdjustmentAge = Convert.ToDecimal(apiTrip.AdjustmentAge, CultureInfo.InvariantCulture),
                                        LastTripOfSchedule = apiTrip.LastTrip,
                                        TripBusType = apiTrip.BusType,
                                        Platform = routesAPIResponse.StopPlatform
                                    };

                                    // The night-stop platform replaces the stop platform only when
                                    // the API supplies one and the trip's arrival time falls
                                    // inside the configured night window.
                                    if (!string.IsNullOrEmpty(routesAPIResponse.NightStop?.StopPlatform) && UseNightStop(tripData.ArrivalDateTime))
                                    {
                                        tripData.Platform = routesAPIResponse.NightStop.StopPlatform;
                                    }

                                    ocRouteData.Trips.Add(tripData);

                                    if (!groupByRoute)
                                    {
                                        data.Routes.Add(ocRouteData);
                                    }
                                }
                            }

                            // Grouped entries are added once, after all trips in the group are
                            // collected. They are sorted by time to arrive and trimmed again, and
                            // empty groups are left out.
                            if (groupByRoute && ocRouteData.Trips.Count > 0)
                            {
                                ocRouteData.Trips = ocRouteData.Trips.OrderBy(t => t.TimeToArrive).Take(transportClip.NextTripsCount).ToList();
                                data.Routes.Add(ocRouteData);
                            }
                        }
                    }

                    // Disposing and clearing per stop keeps the outer catch and finally blocks
                    // from touching a response that was already handled.
                    if (response != null)
                    {
                        response.Dispose();
                        response = null;
                    }
                }
            }
            catch (Exception ex)
            {
                // The body is read only when a response still exists, which means the failure
                // happened after a reply arrived for the current stop.
                if (response?.Content != null)
                {
                    var contentBytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);

                    if (contentBytes.Length > 0)
                    {
                        OnRequestFailed(contentBytes, transportClip);
                    }
                }

                throw new TransportDataProviderLiveDataException($"Failed to retrieve live data", ex);
            }
            finally
            {
                response?.Dispose();
            }

            return data;
        }

        /// <summary>
        /// Builds an empty route entry from the API route and the stop number. Colours come from
        /// the GTFS route with the same short name; they are stored without a leading "#" and are
        /// prefixed here. A missing route or empty colour leaves the colour null.
        /// </summary>
        private static CytaRexRouteData CreateRouteDataAndUpdateData(GtfsManager gtfsManager, PidApiResponse routesAPIResponse, Calvora.EvtaVel.BusinessLayer.Extensions.CytaRex.Api.Route apiRoute)
        {
            var routeDetails = gtfsManager.GetRouteByShortName(apiRoute.RouteNo);

            var ocRouteData = new CytaRexRouteData
            {
                Source = 1,
                Id = apiRoute.RouteNo,
                RouteShortName = apiRoute.RouteNo,
                RouteLabel = apiRoute.RouteLabel,
                Direction = apiRoute.Direction,
                StopNumber = routesAPIResponse.StopNo,
                DataProvider = "CytaRexDataProvider",
                RouteColor = !string.IsNullOrEmpty(routeDetails?.RouteColor) ? "#" + routeDetails.RouteColor : null,
                RouteTextColor = !string.IsNullOrEmpty(routeDetails?.RouteTextColor) ? "#" + routeDetails.RouteTextColor : null
            };

            return ocRouteData;
        }

        public override Type GetSortEnumType()
        {
            return typeof(CytaRexDataSortBy);
        }

        /// <summary>
        /// Each item in the update feed becomes one disruption. A missing or unconfigured feed adds
        /// nothing.
        /// </summary>
        protected override async Task AddServicesOutagesToDataAsync(CytaRexTransportData data, TransportClip transportClip)
        {
            var service_updates = await GetUpdatesPidsFileStream().ConfigureAwait(false);

            if (service_updates == null)
                return;

            XmlDocument updatesXmlDoc = new XmlDocument();
            // With no resolver, external DTDs or entities referenced by the feed are not fetched
            // while the document loads.
            updatesXmlDoc.XmlResolver = null;

            // The stream wrapper is disposed as soon as the document has loaded; the parsed
            // XmlDocument is used from then on.
            using (service_updates)
            {
                updatesXmlDoc.Load(service_updates.Stream);
            }

            // The absolute path only matches items in an rss/channel structure. Non-element nodes
            // are skipped below.
            foreach (var item in updatesXmlDoc.DocumentElement.SelectNodes("/rss/channel/item"))
            {
                if (!(item is XmlElement itemElement))
                    continue;

                CytaRexServiceDisruption disruption = new CytaRexServiceDisruption
                {
                    TitleEn = itemElement.SelectSingleNode(".//title")?.InnerText,
                    TitleFr = itemElement.SelectSingleNode(".//title")?.InnerText,
                    MessageEn = itemElement.SelectSingleNode(".//msgEn")?.InnerText,
                    MessageFr = itemElement.SelectSingleNode(".//msgFr")?.InnerText
                };

                string startDateTime = itemElement.SelectSingleNode(".//startDate")?.InnerText;
                string endDateTime = itemElement.SelectSingleNode(".//expireDate")?.InnerText;

                // Zone abbreviations are swapped for numeric offsets so the zzz pattern can parse
                // them: a value ending in EST becomes one ending in -05:00. Without an adjustment
                // style, the result is converted to local time. If parsing fails, ValidFrom keeps
                // its default.
                if (!string.IsNullOrEmpty(startDateTime) && DateTime.TryParseExact(startDateTime.Replace("EDT", "-04:00").Replace("EST", "-05:00"), "dd MMM yyyy HH:mm:ss zzz", CultureInfo.InvariantCulture, DateTimeStyles.None, out var startDateTimeValue))
                {
                    disruption.ValidFrom = startDateTimeValue;
                }

                if (!string.IsNullOrEmpty(endDateTime) && DateTime.TryParseExact(endDateTime.Replace("EDT", "-04:00").Replace("EST", "-05:00"), "dd MMM yyyy HH:mm:ss zzz", CultureInfo.InvariantCulture, DateTimeStyles.None, out var endDateTimeValue))
                {
                    disruption.ValidTo = endDateTimeValue;
                }

                data.ServiceDisruptions.Add(disruption);
            }
        }

        /// <summary>
        /// Sort options exposed through GetSortEnumType.
        /// </summary>
        public enum CytaRexDataSortBy
        {
            ArrivalTime = 0,
            Key = 1
        }
    }
}
