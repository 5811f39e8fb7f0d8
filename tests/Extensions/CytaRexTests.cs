/*
 * Tests the provider that builds a stop's trips from a live per-stop JSON answer and, when that
 * answer has none, from schedule files with a calendar and calendar dates. Serve starts a
 * FeedServer with those four answers and configures the provider with URLs built on the server's
 * base, so each test only chooses the JSON. The last test uses a second provider type that takes
 * route colours from a GTFS zip found through an import list, while its trips still come from the
 * JSON.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Calvora.EvtaVel.BusinessLayer.Extensions.CytaRex;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Playlist.Clips;
using Xunit;

namespace Program.Tests.Extensions
{
    public class CytaRexTests
    {
        /// <summary>
        /// Returns the server along with the provider so the caller can dispose it with a using
        /// block.
        /// </summary>
        private static (FeedServer, CytaRexDataProvider, ExtensionsLog) Serve(string pidJson)
        {
            // WK runs Monday to Friday, and calendar_dates adds HOL on the Monday the schedule
            // test overrides the clock to; exception type 1 marks an added service date in GTFS.
            var server = new FeedServer(new Dictionary<string, byte[]>
            {
                ["/pid"] = Encoding.UTF8.GetBytes(pidJson),
                ["/calendar.txt"] = Encoding.UTF8.GetBytes("service_id,monday,tuesday,wednesday,thursday,friday,saturday,sunday,start_date,end_date\nWK,1,1,1,1,1,0,0,20250101,20251231\n"),
                ["/calendar_dates.txt"] = Encoding.UTF8.GetBytes("service_id,date,exception_type\nHOL,20250303,1\n"),
                ["/tis.txt"] = Encoding.UTF8.GetBytes("trip_id,service_id,route_number,route_destination,stop_number,stop_platform,alternative_stop_platform,time,last_trip_of_the_day\n" +
                    "T1,WK,95,Downtown,AB123,A,,08:10:00,0\nT2,WK,95,Downtown,AB123,A,,08:25:00,0\nT3,HOL,7,Airport,AB123,B,,08:20:00,1\n" +
                    "T4,WK,95,Downtown,CD456,C,,08:15:00,0\nT5,WK,95,Downtown,AB123,A,,10:30:00,0\n"),
            });
            var log = new ExtensionsLog();
            var provider = new CytaRexDataProvider(new HttpClient(), GtfsTests.NewCache(log), log);
            // Relative paths; each is appended to the server URL below. In tis.txt, T1, T2 and T5
            // are WK trips of route 95 at AB123 at 08:10, 08:25 and 10:30, T3 is the HOL route 7
            // trip at 08:20 on platform B flagged last of the day, and T4 is at another stop,
            // CD456.
            var values = new Dictionary<string, string> { ["ApiBaseUrl"] = "pid", ["TisDataUrl"] = "tis.txt", ["TisCalendarUrl"] = "calendar.txt", ["TisCalendarDatesUrl"] = "calendar_dates.txt" };
            var configuration = new DataProviderConfiguration { Id = 9022 };
            foreach (var v in values)
                configuration.ConfigurationValues.Add(new DataProviderConfigurationValue { Key = v.Key, Value = server.Url + v.Value });
            provider.SetConfiguration(configuration);
            return (server, provider, log);
        }

        [Fact]
        public async Task StopJsonBecomesLiveTrips()
        {
            // L1 has an AdjustmentAge of 0.5 and L2 one of -1; the asserts expect the first as
            // live and the second as Scheduled, and L2's LastTrip as LastTripOfSchedule.
            var (server, provider, log) = Serve("{\"StopNo\":\"AB123\",\"StopPlatform\":\"A\",\"Routes\":[{\"RouteNo\":\"95\",\"RouteLabel\":\"Downtown\",\"Direction\":\"East\",\"Trips\":[" +
                "{\"TripId\":\"L1\",\"TripDestination\":\"Downtown\",\"AdjustedScheduleTime\":5,\"AdjustmentAge\":\"0.5\",\"BusType\":\"DEH\"}," +
                "{\"TripId\":\"L2\",\"TripDestination\":\"Downtown\",\"AdjustedScheduleTime\":12,\"AdjustmentAge\":\"-1\",\"LastTrip\":true}]}]}");
            using (server)
            {
                // The filter is the bare stop number with no provider prefix, the StopNo of the
                // JSON.
                var clip = new TransportClip { StopsFilters = { "AB123" }, GroupBy = 1, MinutesBeforeNextTrips = 60, NextTripsCount = 5 };

                var data = (CytaRexTransportData)await provider.GetDataForClipAsync(clip, null);

                var route = Assert.Single(data.Routes);
                Assert.Equal("95", route.Id);
                // L1, due in 5 minutes, comes before L2, due in 12.
                Assert.Equal(new[] { "L1", "L2" }, route.Trips.Select(t => t.Id));
                Assert.True(route.Trips[0].IsLive);
                Assert.Equal(TripScheduleType.Scheduled, route.Trips[1].TripScheduleType);
                Assert.True(route.Trips[1].LastTripOfSchedule);
                // The trips carry no platform of their own, so A is the JSON's StopPlatform.
                Assert.Equal("A", route.Trips[0].Platform);
                Assert.Empty(log.Errors);
            }
        }

        [Fact]
        public async Task HastusTisFilesGiveTheScheduleOfTheDay()
        {
            // An empty JSON object gives no live trips, so all asserted below comes from the
            // schedule files.
            var (server, provider, log) = Serve("{}");
            using (server)
            {
                // A Monday: the weekday service runs, and the calendar dates file adds the HOL one.
                provider.SetOverrideCurrentTime(new DateTimeOffset(new DateTime(2025, 3, 3, 8, 0, 0)));
                // From 08:00 with a 60 minute window, T1 at 08:10, T3 at 08:20 and T2 at 08:25
                // qualify; T5 at 10:30 is too late and T4 is at CD456.
                var clip = new TransportClip { StopsFilters = { "AB123" }, GroupBy = 1, MinutesBeforeNextTrips = 60, NextTripsCount = 5 };

                var data = (CytaRexTransportData)await provider.GetDataForClipAsync(clip, null);

                // Route 95 comes first, then route 7, whose only trip is the HOL trip T3.
                Assert.Equal(new[] { "95", "7" }, data.Routes.Select(r => r.Id));
                Assert.Equal(new[] { "T1", "T2" }, data.Routes[0].Trips.Select(t => t.Id));
                // 08:10 minus the overridden 08:00 gives 10 minutes.
                Assert.Equal(10, data.Routes[0].Trips[0].TimeToArrive);
                var last = Assert.Single(data.Routes[1].Trips);
                // T3's last_trip_of_the_day of 1 becomes LastTripOfSchedule, and B is its
                // stop_platform.
                Assert.True(last.LastTripOfSchedule);
                Assert.Equal("B", last.Platform);
                Assert.Empty(log.Errors);
            }
        }

        [Fact]
        public async Task TransitVariantColoursLiveRoutesFromTheServiceGtfs()
        {
            // A one-route GTFS zip whose R95 has short name 95 and colour FF0000; the live JSON
            // below names route 95 but carries no colour.
            var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
                foreach (var e in new Dictionary<string, string>
                {
                    ["agency.txt"] = "agency_id,agency_name,agency_url,agency_timezone\nA1,Transit,http://127.0.0.1/,UTC\n",
                    ["stops.txt"] = "stop_id,stop_name,stop_lat,stop_lon\nAB123,Central,45.5,-73.5\n",
                    ["routes.txt"] = "route_id,agency_id,route_short_name,route_long_name,route_type,route_color\nR95,A1,95,Downtown,3,FF0000\n",
                    ["trips.txt"] = "route_id,service_id,trip_id\nR95,WK,T1\n",
                    ["calendar.txt"] = "service_id,monday,tuesday,wednesday,thursday,friday,saturday,sunday,start_date,end_date\nWK,1,1,1,1,1,1,1,20250101,20301231\n",
                    ["stop_times.txt"] = "trip_id,arrival_time,departure_time,stop_id,stop_sequence\nT1,08:00:00,08:00:00,AB123,1\n",
                })
                    using (var w = new StreamWriter(archive.CreateEntry(e.Key).Open()))
                        w.Write(e.Value);
            // The import belongs to data provider 5, matching TransportDataProvidersIds and the
            // "5:" prefix of the stop filter, and its date range contains the time set below.
            using var server = new FeedServer(new Dictionary<string, byte[]>
            {
                ["/Imports/GetImportsForDataProviders"] = Encoding.UTF8.GetBytes("[{\"Id\":1,\"DataProviderId\":5,\"DataFrom\":\"2025-01-01T00:00:00\",\"DataTo\":\"2030-12-31T00:00:00\"}]"),
                ["/Schedule/GetGtfsForStops"] = zip.ToArray(),
                ["/pid"] = Encoding.UTF8.GetBytes("{\"StopNo\":\"AB123\",\"Routes\":[{\"RouteNo\":\"95\",\"Trips\":[{\"TripId\":\"L1\",\"TripDestination\":\"Downtown\",\"AdjustedScheduleTime\":5,\"AdjustmentAge\":\"0.5\"}]}]}"),
            });
            var log = new ExtensionsLog();
            var provider = new CytaRexEvtaVelTransitDataProvider(new HttpClient(), GtfsTests.NewCache(log), log);
            var configuration = new DataProviderConfiguration { Id = 9023 };
            // Unlike in Serve, these values are already full URLs.
            foreach (var v in new Dictionary<string, string> { ["ServiceUrl"] = server.Url, ["TransportDataProvidersIds"] = "5", ["ApiBaseUrl"] = server.Url + "pid" })
                configuration.ConfigurationValues.Add(new DataProviderConfigurationValue { Key = v.Key, Value = v.Value });
            provider.SetConfiguration(configuration);
            var clip = new TransportClip { StopsFilters = { "5:AB123" }, GroupBy = 1, MinutesBeforeNextTrips = 60, NextTripsCount = 5, RetrieveMessages = false };

            // The import's dates are fixed: the provider's check of them takes a time of its own, given back after.
            Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsDateTimeProvider.Now = () => new DateTime(2029, 6, 4, 10, 0, 0);
            CytaRexTransportData data;
            // GtfsDateTimeProvider.Now is static, so the finally puts the system clock back even
            // if the call throws, keeping the fixed time out of other tests.
            try { data = (CytaRexTransportData)await provider.GetDataForClipAsync(clip, null); }
            finally { Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsDateTimeProvider.Now = () => DateTime.Now; }

            var route = Assert.Single(data.Routes);
            // The only source of FF0000 is the zip's R95; the live JSON names no colour.
            Assert.Equal("#FF0000", route.RouteColor);
            Assert.Equal("L1", Assert.Single(route.Trips).Id);
            Assert.Empty(log.Errors);
        }
    }
}
