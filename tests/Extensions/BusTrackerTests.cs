/*
 * Tests the live-prediction transport providers against a RecordingServer that answers each
 * endpoint they call: the import list, a GTFS zip for the stops, the route list, predictions,
 * directions and alerts. Server builds those answers around the current UTC date so the static
 * service is in force on any run day. Provider points every configured URL at that server. Each
 * test then asks for clip data or routes and checks how the live JSON, the zip and the alerts end
 * up merged in the result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Calvora.EvtaVel.BusinessLayer.Extensions.BusTracker;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Playlist.Clips;
using Xunit;

namespace Program.Tests.Extensions
{
    public class BusTrackerTests
    {
        /// <summary>
        /// Answers are keyed by request path; with noPredictions the predictions body keeps its
        /// shape but lists no arrivals, which the cached-stop test relies on.
        /// </summary>
        private static RecordingServer Server(bool noPredictions = false)
        {
            // The calendar runs every day from two days before to thirty days after this date, and
            // the import's DataFrom and DataTo use the same bounds, so the service is active
            // whatever day the test runs.
            var day = DateTime.UtcNow.Date;
            var zip = new MemoryStream();
            // The zip is only complete once the archive is disposed, so zip.ToArray is read after
            // this block; leaveOpen keeps the memory stream open past that disposal.
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
                foreach (var (name, text) in new[]
                {
                    ("agency.txt", "agency_id,agency_name,agency_url,agency_timezone\nA1,Transit,http://127.0.0.1/,UTC\n"),
                    ("stops.txt", "stop_id,stop_name,stop_lat,stop_lon\nS1,Central,45.5,-73.5\n"),
                    ("routes.txt", "route_id,agency_id,route_short_name,route_long_name,route_type,route_color\nR1,A1,10,Downtown,3,FF0000\n"),
                    ("trips.txt", "route_id,service_id,trip_id,trip_headsign\nR1,WK,T1,Harbour\n"),
                    ("calendar.txt", $"service_id,monday,tuesday,wednesday,thursday,friday,saturday,sunday,start_date,end_date\nWK,1,1,1,1,1,1,1,{day.AddDays(-2):yyyyMMdd},{day.AddDays(30):yyyyMMdd}\n"),
                    ("stop_times.txt", "trip_id,arrival_time,departure_time,stop_id,stop_sequence\nT1,23:00:00,23:00:00,S1,1\n"),
                })
                using (var w = new StreamWriter(archive.CreateEntry(name).Open())) w.Write(text);
            // Five minutes ahead in Unix milliseconds, used for both prdtm and tmstmp; the
            // countdown prdctdn "5" in the same answer is what the first test expects as
            // TimeToArrive.
            var at = DateTimeOffset.UtcNow.AddMinutes(5).ToUnixTimeMilliseconds();
            // DataProviderId 7 matches TransportDataProvidersIds in Provider and the "7:" prefix
            // of the route id and stop filters; the alert names ServiceId 10, R1's
            // route_short_name.
            return new RecordingServer(new()
            {
                ["/Imports/GetImportsForDataProviders"] = $"[{{\"Id\":1,\"DataProviderId\":7,\"DataFrom\":\"{day.AddDays(-2):s}\",\"DataTo\":\"{day.AddDays(30):s}\"}}]",
                ["/Schedule/GetGtfsForStops"] = zip.ToArray(),
                ["/Schedule/GetRoutesForDataProviders"] = "[{\"RouteId\":\"7:10\",\"LongName\":\"Downtown\"}]",
                ["/bustime/getpredictions"] = noPredictions ? "{\"bustime-response\":{\"prd\":[]}}" : $"{{\"bustime-response\":{{\"prd\":[{{\"stpid\":\"S1\",\"stpnm\":\"Central\",\"rt\":\"10\",\"rtdd\":\"10\",\"rtdir\":\"Northbound\",\"des\":\"Harbour\",\"prdtm\":{at},\"tmstmp\":{at},\"origtatripno\":\"T9\",\"prdctdn\":\"5\",\"dly\":true,\"psgld\":\"FULL\"}}]}}}}",
                ["/bustime/getdirections"] = "{\"bustime-response\":{\"directions\":[{\"id\":\"Northbound\",\"name\":\"Northbound\"},{\"id\":\"Southbound\",\"name\":\"Southbound\"}]}}",
                ["/alerts/alerts.aspx"] = "{\"CTAAlerts\":{\"ErrorCode\":\"0\",\"Alert\":[{\"AlertId\":\"A1\",\"Headline\":\"Detour\",\"ShortDescription\":\"Route 10 detoured\",\"MajorAlert\":\"1\",\"ImpactedService\":{\"Service\":{\"ServiceType\":\"B\",\"ServiceId\":\"10\"}}}]}}",
            });
        }

        private static T Provider<T>(RecordingServer server, Func<HttpClient, ExtensionsLog, T> create, ExtensionsLog log) where T : BaseDataProvider
        {
            var provider = create(new HttpClient(), log);
            // ServiceUrl serves the import, GTFS and route endpoints, while the tracker and alerts
            // URLs add the bustime and alerts segments that the server's answers are keyed under.
            provider.SetConfiguration(new DataProviderConfiguration
            {
                Id = 9001,
                ConfigurationValues =
                {
                    new DataProviderConfigurationValue { Key = "ServiceUrl", Value = server.Url },
                    new DataProviderConfigurationValue { Key = "TransportDataProvidersIds", Value = "7" },
                    new DataProviderConfigurationValue { Key = "BusTrackerApiUrl", Value = server.Url + "bustime" },
                    new DataProviderConfigurationValue { Key = "BusTrackerApiKey", Value = "key" },
                    new DataProviderConfigurationValue { Key = "AlertsApiUrl", Value = server.Url + "alerts" },
                }
            });
            return provider;
        }

        [Fact]
        public async Task PredictionsBecomeLiveTripsAndAlertsFlagTheirRoutes()
        {
            using var server = Server();
            var log = new ExtensionsLog();
            var provider = Provider(server, (http, l) => new CtaBusTrackerDataProvider(http, GtfsTests.NewCache(l), l), log);
            // RetrieveMessages is off, yet the assertions below still expect the alert both in
            // Messages and as the route's HasAlert.
            var clip = new TransportClip { StopsFilters = { "7:S1" }, MinutesBeforeNextTrips = 60, NextTripsCount = 5, RetrieveMessages = false };

            var data = (CtaTransportData)await provider.GetDataForClipAsync(clip, null);

            var route = Assert.Single(data.Routes);
            // Id and colour come from the zip's R1, with # put before FF0000; the alert names
            // service 10, the route's short name.
            Assert.Equal(("R1", "10", "#FF0000", true), (route.Id, route.RouteShortName, route.RouteColor, route.HasAlert));
            var trip = Assert.Single(route.Trips);
            // Each value traces to the prediction: origtatripno T9, prdctdn 5, des Harbour, and
            // dly true expected as an ArrivalDelay of 1.
            Assert.Equal(("T9", 5, "Harbour", 1, true), (trip.Id, trip.TimeToArrive, trip.Destination, trip.ArrivalDelay, trip.IsLive));
            var message = Assert.Single(data.Messages);
            Assert.Equal(("A1", true, "Detour"), (message.AlertId, message.MajorAlert, message.Content.Single().Title));
            // Shows the predictions endpoint itself was requested, not only the schedule
            // endpoints.
            Assert.Contains(server.Requests, r => r.StartsWith("GET /bustime/getpredictions"));
            Assert.Empty(log.Errors);
        }

        [Fact]
        public async Task CachedStopWithNoBusDueShowsNoTrips()
        {
            using var server = Server(noPredictions: true);
            var log = new ExtensionsLog();
            var provider = Provider(server, (http, l) => new CtaBusTrackerDataProvider(http, GtfsTests.NewCache(l), l), log);
            // Added after SetConfiguration by editing the provider's configuration list in place:
            // keep the tracker response for 60 seconds.
            provider.Configuration.ConfigurationValues.Add(new DataProviderConfigurationValue { Key = CtaBusTrackerDataProvider.PERSIST_BUSTRACKER_RESPONSE_FOR_X_SECONDS, Value = "60" });
            var clip = new TransportClip { StopsFilters = { "7:S1" }, MinutesBeforeNextTrips = 60, NextTripsCount = 5, RetrieveMessages = false };

            var data = (CtaTransportData)await provider.GetDataForClipAsync(clip, null);

            // With an empty prd list no route is reported, although the zip still schedules T1 at
            // S1 at 23:00.
            Assert.Empty(data.Routes);
        }

        [Fact]
        public async Task RoutesCarryTheTrackerDirections()
        {
            using var server = Server();
            var log = new ExtensionsLog();
            var provider = Provider(server, (http, l) => new BusTrackerDataProvider(http, GtfsTests.NewCache(l), l), log);

            var route = Assert.Single(await provider.GetRoutes(null));

            // The key keeps the provider prefix 7, while RouteNumber is the part after the colon.
            Assert.Equal(("7:10", "10"), (route.Key, route.RouteNumber));
            Assert.Equal(new[] { "Northbound", "Southbound" }, route.Directions);
        }
    }
}
