/*
 * Provides the test scaffolding shared by the transport extension tests and the GTFS provider's
 * own tests. FeedServer answers fixed bytes by path on a free loopback port, ExtensionsLog gathers
 * errors so each test can assert none were logged, and NewCache gives a provider a fresh
 * file-backed cache. Each GtfsTests case builds a small GTFS zip and, where needed, protobuf
 * realtime feeds in memory, serves them, configures a GtfsDataProvider through its URL keys and
 * checks the clip or component data. Where the result depends on the clock, a settable
 * TimeProvider holds time fixed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Caching;
using Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Transport;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Transport;
using Calvora.ServerFileStore;
using Calvora.ServerFileStore.FileSystem;
using Microsoft.Extensions.Logging;
using ProtoBuf;
using TransitRealtime;
using Xunit;

namespace Program.Tests.Extensions
{
    /// <summary>Serves fixed answers by path on 127.0.0.1.</summary>
    public sealed class FeedServer : IDisposable
    {
        /// <summary>
        /// HttpListener does the serving; Url is both its prefix and the base the tests append
        /// paths to.
        /// </summary>
        private readonly HttpListener listener = new HttpListener();
        public readonly string Url;

        public FeedServer(Dictionary<string, byte[]> answers)
        {
            // Binding to port 0 lets the system pick a free port, which is read and released so
            // HttpListener can claim it next.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // Ends with a slash, as HttpListener prefixes require, so callers append names such as
            // gtfs.zip directly.
            Url = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(Url);
            listener.Start();
            // The accept loop runs in the background and is not awaited, so the constructor
            // returns as soon as the listener has started.
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    // Dispose closes the listener, which makes the pending GetContextAsync throw;
                    // the catch then ends the loop.
                    try { ctx = await listener.GetContextAsync(); } catch { return; }
                    // Only the path is matched, never the query string, and the dictionary is read
                    // on each request, so a test that replaces an entry later changes the
                    // following answers.
                    var found = answers.TryGetValue(ctx.Request.Url.AbsolutePath, out var body);
                    // A path missing from answers gets 404 with an empty body.
                    ctx.Response.StatusCode = found ? 200 : 404;
                    if (found) await ctx.Response.OutputStream.WriteAsync(body);
                    // Closing the response sends it; the next GetContextAsync is only awaited
                    // after this, so requests are handled one at a time.
                    ctx.Response.Close();
                }
            });
        }

        public void Dispose() => listener.Close();
    }

    /// <summary>A log kept in memory.</summary>
    public sealed class ExtensionsLog : BaseLogger
    {
        /// <summary>
        /// Holds messages at Error level and above plus every log code; tests assert it stays
        /// empty.
        /// </summary>
        public readonly List<string> Errors = new();
        public override void Log(LogLevel logLevel, Exception exception, string message, params object[] parameters)
        {
            // Entries are added under a lock on the list itself, so concurrent log calls cannot
            // corrupt it.
            if (logLevel >= LogLevel.Error) lock (Errors) Errors.Add(message + " " + exception);
        }
        protected override void _LogCode(ApplicationSession session, LogCode logCode, Type subjectType, long subjectId, string subjectDetail, Exception exception, IDictionary<string, string> details)
        {
            // Every log code is recorded whatever its severity, so any coded log fails the tests'
            // Assert.Empty.
            lock (Errors) Errors.Add(logCode + " " + exception);
        }
        protected override ApplicationSession GetDefaultSession() => null;
    }

    public class GtfsTests
    {
        /// <summary>
        /// Each call makes a new temp directory, so providers given separate caches share nothing;
        /// the alerts test hands one cache to several providers to test reuse across them.
        /// </summary>
        internal static CachingStore NewCache(ExtensionsLog log)
        {
            var dir = Directory.CreateTempSubdirectory("ext-cache").FullName;
            var files = new FileStoreManager();
            // The container is named CACHING_STORE_NAME and rooted in a cache folder inside that
            // temp directory.
            files.AddContainer(new FileSystemContainer(CachingStore.CACHING_STORE_NAME, Directory.CreateDirectory(Path.Combine(dir, "cache")).FullName, files));
            return new CachingStore(files, log);
        }

        private static byte[] Zip(Dictionary<string, string> entries)
        {
            var ms = new MemoryStream();
            // leaveOpen keeps ms open after the archive's disposal writes the central directory,
            // and ToArray is called only after that.
            using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                foreach (var e in entries)
                    using (var w = new StreamWriter(zip.CreateEntry(e.Key).Open(), new UTF8Encoding(false)))
                        w.Write(e.Value);
            return ms.ToArray();
        }

        /// <summary>
        /// Seconds since the start of day as hh:mm:ss, with hours not wrapped at 24, as GTFS stop
        /// times allow; 25 h 3 min 4 s after day is 90184 s, giving 25:03:04, and fractions of a
        /// second are dropped.
        /// </summary>
        private static string Time(DateTime t, DateTime day) { var s = (int)(t - day).TotalSeconds; return $"{s / 3600:00}:{s / 60 % 60:00}:{s % 60:00}"; }

        /// <summary>Route R1's one trip T1, daily around <paramref name="day"/>, from S1 to S2 at the two times.</summary>
        private static byte[] OneTripZip(DateTime day, string atS1, string atS2) => Zip(new Dictionary<string, string>
        {
            ["agency.txt"] = "agency_id,agency_name,agency_url,agency_timezone\nA1,Transit,http://127.0.0.1/,UTC\n",
            ["stops.txt"] = "stop_id,stop_name,stop_lat,stop_lon\nS1,Central,45.5,-73.5\nS2,Harbour,45.6,-73.6\n",
            ["routes.txt"] = "route_id,agency_id,route_short_name,route_long_name,route_type\nR1,A1,10,Downtown,3\n",
            ["trips.txt"] = "route_id,service_id,trip_id,trip_headsign\nR1,WK,T1,Harbour\n",
            ["calendar.txt"] = $"service_id,monday,tuesday,wednesday,thursday,friday,saturday,sunday,start_date,end_date\nWK,1,1,1,1,1,1,1,{day.AddDays(-2):yyyyMMdd},{day.AddDays(30):yyyyMMdd}\n",
            ["stop_times.txt"] = $"trip_id,arrival_time,departure_time,stop_id,stop_sequence\nT1,{atS1},{atS1},S1,1\nT1,{atS2},{atS2},S2,2\n",
        });

        [Fact]
        public async Task StaticZipAndTripUpdatesBecomeClipData()
        {
            // Times are set relative to the real clock, which this test does not override, so the
            // trips always lie ahead of it.
            var now = DateTime.UtcNow;
            var day = now.Date;
            var at = now.AddMinutes(10);
            // T1 reaches S1 ten minutes from now and S2 five minutes later; T2 runs thirty minutes
            // behind it, and both fall within the clip's 120 minute window.
            var zip = Zip(new Dictionary<string, string>
            {
                ["agency.txt"] = "agency_id,agency_name,agency_url,agency_timezone\nA1,Transit,http://127.0.0.1/,UTC\n",
                ["stops.txt"] = "stop_id,stop_name,stop_lat,stop_lon\nS1,Central,45.5,-73.5\nS2,Harbour,45.6,-73.6\n",
                ["routes.txt"] = "route_id,agency_id,route_short_name,route_long_name,route_type\nR1,A1,10,Downtown,3\n",
                ["trips.txt"] = "route_id,service_id,trip_id,trip_headsign\nR1,WK,T1,Harbour\nR1,WK,T2,Harbour\n",
                ["calendar.txt"] = $"service_id,monday,tuesday,wednesday,thursday,friday,saturday,sunday,start_date,end_date\nWK,1,1,1,1,1,1,1,{day.AddDays(-2):yyyyMMdd},{day.AddDays(30):yyyyMMdd}\n",
                ["stop_times.txt"] = "trip_id,arrival_time,departure_time,stop_id,stop_sequence\n" +
                    $"T1,{Time(at, day)},{Time(at, day)},S1,1\nT1,{Time(at.AddMinutes(5), day)},{Time(at.AddMinutes(5), day)},S2,2\n" +
                    $"T2,{Time(at.AddMinutes(30), day)},{Time(at.AddMinutes(30), day)},S1,1\nT2,{Time(at.AddMinutes(35), day)},{Time(at.AddMinutes(35), day)},S2,2\n",
            });
            // The header carries the current time in Unix seconds, and the trip update reuses it.
            var feed = new FeedMessage { Header = new FeedHeader { Timestamp = (ulong)DateTimeOffset.UtcNow.ToUnixTimeSeconds() } };
            var update = new TripUpdate { Trip = new TripDescriptor { TripId = "T1", RouteId = "R1" }, Timestamp = feed.Header.Timestamp };
            // A 180 second delay at T1's first stop, S1; T2 gets no update.
            update.StopTimeUpdates.Add(new TripUpdate.StopTimeUpdate { StopSequence = 1, StopId = "S1", Arrival = new TripUpdate.StopTimeEvent { Delay = 180 }, Departure = new TripUpdate.StopTimeEvent { Delay = 180 } });
            feed.Entities.Add(new FeedEntity { TripUpdate = update });
            var pb = new MemoryStream();
            // protobuf-net writes the realtime message that the provider downloads from trips.pb.
            Serializer.Serialize(pb, feed);

            using var server = new FeedServer(new() { ["/gtfs.zip"] = zip, ["/trips.pb"] = pb.ToArray() });
            var log = new ExtensionsLog();
            var provider = new GtfsDataProvider(new HttpClient(), NewCache(log), log);
            // The URL keys are constants of the generic base class closed over the GTFS data
            // types.
            provider.SetConfiguration(new DataProviderConfiguration
            {
                Id = 9013,
                ConfigurationValues =
                {
                    new DataProviderConfigurationValue { Key = BaseGtfsDataProvider<GtfsTransportData, GtfsTripData, GtfsRouteData<GtfsTripData>, GtfsServiceDisruption, GtfsTransportMessage>.GTFS_URL, Value = server.Url + "gtfs.zip" },
                    new DataProviderConfigurationValue { Key = BaseGtfsDataProvider<GtfsTransportData, GtfsTripData, GtfsRouteData<GtfsTripData>, GtfsServiceDisruption, GtfsTransportMessage>.GTFS_RT_URL, Value = server.Url + "trips.pb" },
                }
            });
            var clip = new TransportClip { StopsFilters = { "S1" }, MinutesBeforeNextTrips = 120, NextTripsCount = 5 };

            var data = (GtfsTransportData)await provider.GetDataForClipAsync(clip, null);

            var trips = data.Routes.SelectMany(r => r.Trips).ToList();
            // Ids are sorted because the order of trips across routes is not part of what is
            // checked.
            Assert.Equal(new[] { "T1", "T2" }, trips.Select(t => t.Id).OrderBy(i => i));
            var live = trips.Single(t => t.Id == "T1");
            Assert.True(live.IsLive);
            // The 180 second delay of the update comes through unchanged.
            Assert.Equal(180, live.ArrivalDelay);
            // Destination is T1's trip_headsign.
            Assert.Equal("Harbour", live.Destination);
            Assert.Equal("10", data.Routes.First().RouteShortName);
            Assert.Empty(log.Errors);
        }

        [Fact]
        public async Task TripsColumnsInAnyOrderAndUntimedStopsStillLoad()
        {
            var day = DateTime.UtcNow.Date;
            var at = DateTime.UtcNow.AddMinutes(10);
            // trips.txt puts trip_id first and adds wheelchair_accessible, and S2's row has empty
            // arrival and departure between two timed stops.
            var zip = Zip(new Dictionary<string, string>
            {
                ["agency.txt"] = "agency_id,agency_name,agency_url,agency_timezone\nA1,Transit,http://127.0.0.1/,UTC\n",
                ["stops.txt"] = "stop_id,stop_name,stop_lat,stop_lon\nS1,Central,45.5,-73.5\nS2,Market,45.6,-73.6\nS3,Harbour,45.7,-73.7\n",
                ["routes.txt"] = "route_id,agency_id,route_short_name,route_long_name,route_type\nR1,A1,10,Downtown,3\n",
                ["trips.txt"] = "trip_id,route_id,service_id,trip_headsign,wheelchair_accessible\nT1,R1,WK,Harbour,1\n",
                ["calendar.txt"] = $"service_id,monday,tuesday,wednesday,thursday,friday,saturday,sunday,start_date,end_date\nWK,1,1,1,1,1,1,1,{day.AddDays(-2):yyyyMMdd},{day.AddDays(30):yyyyMMdd}\n",
                ["stop_times.txt"] = "trip_id,arrival_time,departure_time,stop_id,stop_sequence\n" +
                    $"T1,{Time(at, day)},{Time(at, day)},S1,1\nT1,,,S2,2\nT1,{Time(at.AddMinutes(9), day)},{Time(at.AddMinutes(9), day)},S3,3\n",
            });
            // A feed with only a header, so no trip update applies.
            var pb = new MemoryStream();
            Serializer.Serialize(pb, new FeedMessage { Header = new FeedHeader { Timestamp = (ulong)DateTimeOffset.UtcNow.ToUnixTimeSeconds() } });
            using var server = new FeedServer(new() { ["/gtfs.zip"] = zip, ["/trips.pb"] = pb.ToArray() });
            var log = new ExtensionsLog();
            var provider = new GtfsDataProvider(new HttpClient(), NewCache(log), log);
            provider.SetConfiguration(new DataProviderConfiguration
            {
                Id = 9014,
                ConfigurationValues =
                {
                    new DataProviderConfigurationValue { Key = BaseGtfsDataProvider<GtfsTransportData, GtfsTripData, GtfsRouteData<GtfsTripData>, GtfsServiceDisruption, GtfsTransportMessage>.GTFS_URL, Value = server.Url + "gtfs.zip" },
                    new DataProviderConfigurationValue { Key = BaseGtfsDataProvider<GtfsTransportData, GtfsTripData, GtfsRouteData<GtfsTripData>, GtfsServiceDisruption, GtfsTransportMessage>.GTFS_RT_URL, Value = server.Url + "trips.pb" },
                }
            });

            var data = (GtfsTransportData)await provider.GetDataForClipAsync(new TransportClip { StopsFilters = { "S1" }, MinutesBeforeNextTrips = 120, NextTripsCount = 5 }, null);

            // A single trip despite the untimed S2 row, so that row did not stop the file loading.
            var trip = Assert.Single(data.Routes.SelectMany(r => r.Trips));
            Assert.Equal("T1", trip.Id);
            // With no live vehicle, the trip's own wheelchair value is reported.
            Assert.Equal(1, trip.WheelchairAccessible);
            Assert.Empty(log.Errors);
        }

        /// <summary>
        /// A TimeProvider whose UtcNow is the public Now field, so a test moves time by assigning
        /// it.
        /// </summary>
        private sealed class SetClock : TimeProvider
        {
            public DateTimeOffset Now;
            public override DateTimeOffset GetUtcNow() => Now;
        }

        [Fact]
        public async Task ReusedAlertsFeedServesTheNewestDownload()
        {
            // A fixed day keeps the clock at 10:00 in a known relation to the 10:10 stop time.
            var day = new DateTime(2030, 1, 15);
            var zip = Zip(new Dictionary<string, string>
            {
                ["agency.txt"] = "agency_id,agency_name,agency_url,agency_timezone\nA1,Transit,http://127.0.0.1/,UTC\n",
                ["stops.txt"] = "stop_id,stop_name,stop_lat,stop_lon\nS1,Central,45.5,-73.5\nS2,Harbour,45.6,-73.6\n",
                ["routes.txt"] = "route_id,agency_id,route_short_name,route_long_name,route_type\nR1,A1,10,Downtown,3\n",
                ["trips.txt"] = "route_id,service_id,trip_id,trip_headsign\nR1,WK,T1,Harbour\n",
                ["calendar.txt"] = $"service_id,monday,tuesday,wednesday,thursday,friday,saturday,sunday,start_date,end_date\nWK,1,1,1,1,1,1,1,{day.AddDays(-2):yyyyMMdd},{day.AddDays(30):yyyyMMdd}\n",
                ["stop_times.txt"] = "trip_id,arrival_time,departure_time,stop_id,stop_sequence\nT1,10:10:00,10:10:00,S1,1\nT1,10:15:00,10:15:00,S2,2\n",
            });
            // Each call builds a feed with one alert on route R1 titled as given; the header
            // timestamp is a fixed 1, so two feeds differ only in their title.
            byte[] Alerts(string title)
            {
                var alert = new Alert { HeaderText = new TranslatedString { Translations = { new TranslatedString.Translation { Text = title, Language = "en" } } } };
                alert.InformedEntities.Add(new EntitySelector { RouteId = "R1" });
                var feed = new FeedMessage { Header = new FeedHeader { Timestamp = 1 } };
                feed.Entities.Add(new FeedEntity { Alert = alert });
                var pb = new MemoryStream();
                Serializer.Serialize(pb, feed);
                return pb.ToArray();
            }
            // The server keeps this dictionary, so replacing the alerts entry later changes what
            // it serves.
            var answers = new Dictionary<string, byte[]> { ["/gtfs.zip"] = zip, ["/alerts.pb"] = Alerts("First") };
            using var server = new FeedServer(answers);
            var log = new ExtensionsLog();
            // One cache for every Fetch: each call builds a new provider, so any reuse between
            // calls has to pass through this cache.
            var cache = NewCache(log);
            var clock = new SetClock { Now = new DateTimeOffset(day.AddHours(10), TimeSpan.Zero) };
            async Task<string> Fetch()
            {
                // Every provider gets the same clock, so advancing it between calls moves all of
                // them.
                var provider = new GtfsDataProvider(new HttpClient(), cache, log, timeProvider: clock);
                provider.SetConfiguration(new DataProviderConfiguration
                {
                    Id = 9015,
                    ConfigurationValues =
                    {
                        new DataProviderConfigurationValue { Key = BaseGtfsDataProvider<GtfsTransportData, GtfsTripData, GtfsRouteData<GtfsTripData>, GtfsServiceDisruption, GtfsTransportMessage>.GTFS_URL, Value = server.Url + "gtfs.zip" },
                        new DataProviderConfigurationValue { Key = BaseGtfsDataProvider<GtfsTransportData, GtfsTripData, GtfsRouteData<GtfsTripData>, GtfsServiceDisruption, GtfsTransportMessage>.GTFS_RT_SERVICE_ALERTS_URL, Value = server.Url + "alerts.pb" },
                        new DataProviderConfigurationValue { Key = BaseGtfsDataProvider<GtfsTransportData, GtfsTripData, GtfsRouteData<GtfsTripData>, GtfsServiceDisruption, GtfsTransportMessage>.REUSE_GTFS_RT_RESPONSE, Value = "1" },
                    }
                });
                provider.SetOverrideCurrentTime(clock.Now);
                // RefreshRate 30 is the interval the clock steps below are measured against.
                var data = (GtfsTransportData)await provider.GetDataForClipAsync(new TransportClip { StopsFilters = { "S1" }, RefreshRate = 30, NextTripsCount = 5 }, null);
                return Assert.Single(data.Messages).Content.Single().Title;
            }

            // At 10:00:00 nothing is cached, so the feed is downloaded and reads First.
            Assert.Equal("First", await Fetch());
            // Past the 30 s refresh the feed is fetched again; the next read within it reuses that fetch.
            answers["/alerts.pb"] = Alerts("Second");
            // 10:01:00 is 60 seconds after the first download, beyond the 30 second refresh.
            clock.Now = clock.Now.AddSeconds(60);
            Assert.Equal("Second", await Fetch());
            // 10:01:10 is 10 seconds after the second download, within the 30 second refresh.
            clock.Now = clock.Now.AddSeconds(10);
            Assert.Equal("Second", await Fetch());
            Assert.Empty(log.Errors);
        }

        [Fact]
        public async Task ServiceDayEndsAtLastTripThatPicksUpWhenLastStopHasNoPickup()
        {
            var day = new DateTime(2030, 1, 15);
            // T1 calls at S2 at 11:00 and goes on to S3; T2 ends at S2 at 12:00.
            var zip = Zip(new Dictionary<string, string>
            {
                ["agency.txt"] = "agency_id,agency_name,agency_url,agency_timezone\nA1,Transit,http://127.0.0.1/,UTC\n",
                ["stops.txt"] = "stop_id,stop_name,stop_lat,stop_lon\nS1,Central,45.5,-73.5\nS2,Market,45.6,-73.6\nS3,Harbour,45.7,-73.7\n",
                ["routes.txt"] = "route_id,agency_id,route_short_name,route_long_name,route_type\nR1,A1,10,Downtown,3\n",
                ["trips.txt"] = "route_id,service_id,trip_id,trip_headsign\nR1,WK,T1,Harbour\nR1,WK,T2,Market\n",
                ["calendar.txt"] = $"service_id,monday,tuesday,wednesday,thursday,friday,saturday,sunday,start_date,end_date\nWK,1,1,1,1,1,1,1,{day.AddDays(-2):yyyyMMdd},{day.AddDays(30):yyyyMMdd}\n",
                ["stop_times.txt"] = "trip_id,arrival_time,departure_time,stop_id,stop_sequence\nT1,10:50:00,10:50:00,S1,1\nT1,11:00:00,11:00:00,S2,2\nT1,11:10:00,11:10:00,S3,3\n" +
                    "T2,11:50:00,11:50:00,S1,1\nT2,12:00:00,12:00:00,S2,2\n",
            });
            using var server = new FeedServer(new() { ["/gtfs.zip"] = zip });
            var log = new ExtensionsLog();
            var clock = new SetClock { Now = new DateTimeOffset(day.AddHours(10), TimeSpan.Zero) };
            var provider = new GtfsDataProvider(new HttpClient(), NewCache(log), log, timeProvider: clock);
            // With ASSUME_LAST_STOP_NOPICKUP on, the expected end below leaves out T2's call at
            // S2, its last stop.
            provider.SetConfiguration(new DataProviderConfiguration
            {
                Id = 9016,
                ConfigurationValues =
                {
                    new DataProviderConfigurationValue { Key = BaseGtfsDataProvider<GtfsTransportData, GtfsTripData, GtfsRouteData<GtfsTripData>, GtfsServiceDisruption, GtfsTransportMessage>.GTFS_URL, Value = server.Url + "gtfs.zip" },
                    new DataProviderConfigurationValue { Key = BaseGtfsDataProvider<GtfsTransportData, GtfsTripData, GtfsRouteData<GtfsTripData>, GtfsServiceDisruption, GtfsTransportMessage>.ASSUME_LAST_STOP_NOPICKUP, Value = "1" },
                }
            });
            provider.SetOverrideCurrentTime(clock.Now);

            // Component data, unlike clip data, carries the ScheduleEndTime checked below.
            var data = await provider.GetDataForComponentAsync(new TransportComponent { StopsFilters = { "S2" } });

            // T2 ends at S2 and picks no one up there, so the day ends with T1.
            Assert.Equal(clock.Now.AddHours(1), data.ScheduleEndTime);
            Assert.Empty(log.Errors);
        }

        [Fact]
        public async Task UrgentNoticeOnARouteIsListedAsItsServiceDisruption()
        {
            var day = new DateTime(2030, 1, 15);
            // R1's only trip calls at S1 at 10:10, ten minutes after the clock.
            var zip = OneTripZip(day, "10:10:00", "10:15:00");
            using var server = new FeedServer(new() { ["/gtfs.zip"] = zip });
            var log = new ExtensionsLog();
            var clock = new SetClock { Now = new DateTimeOffset(day.AddHours(10), TimeSpan.Zero) };
            var provider = new GtfsDataProvider(new HttpClient(), NewCache(log), log, timeProvider: clock);
            // An urgent notice aimed at route R1, running from the day's midnight to the next,
            // which covers the 10:00 clock.
            var notice = new TransportMessageItem { Id = 8, MessageType = TransportMessageItemType.Urgent, Content = { new TransportMessageItemContent { LanguageCode = "en", Title = "No service" } },
                Targets = { new TransportMessageItemTarget { Type = TransportMessageItemTargetType.Route, Value = "R1" } }, Dates = { new TransportMessageItemDate { StartDate = day, EndDate = day.AddDays(1) } } };
            // The notice reaches the provider through a message collection in its configuration,
            // not through a realtime feed.
            provider.SetConfiguration(new DataProviderConfiguration
            {
                Id = 9017,
                ConfigurationValues = { new DataProviderConfigurationValue { Key = BaseGtfsDataProvider<GtfsTransportData, GtfsTripData, GtfsRouteData<GtfsTripData>, GtfsServiceDisruption, GtfsTransportMessage>.GTFS_URL, Value = server.Url + "gtfs.zip" } },
                TransportMessageCollections = { new DataProviderConfigurationTransportMessageCollection { TransportMessageCollection = new TransportMessageCollection { Id = 5, Messages = { notice } } } }
            });
            provider.SetOverrideCurrentTime(clock.Now);

            var data = (GtfsTransportData)await provider.GetDataForClipAsync(new TransportClip { StopsFilters = { "S1" }, MinutesBeforeNextTrips = 60, NextTripsCount = 5, RetrieveMessages = true }, null);

            // The notice's route target becomes the single disruption's affected route.
            Assert.Equal("R1", Assert.Single(Assert.Single(data.ServiceDisruptions).AffectedRoutes));
            Assert.Empty(log.Errors);
        }

        [Fact]
        public async Task VehicleWithoutTripLeavesTheLiveFetchWhole()
        {
            var now = DateTime.UtcNow;
            var day = now.Date;
            var at = now.AddMinutes(10);
            // T1 reaches S1 ten minutes from now and S2 five minutes after that.
            var zip = OneTripZip(day, Time(at, day), Time(at.AddMinutes(5), day));
            // Wraps the given entities in a feed stamped with the current time; with none it gives
            // the empty trip updates feed.
            byte[] Feed(params FeedEntity[] entities)
            {
                var feed = new FeedMessage { Header = new FeedHeader { Timestamp = (ulong)DateTimeOffset.UtcNow.ToUnixTimeSeconds() } };
                feed.Entities.AddRange(entities);
                var pb = new MemoryStream();
                Serializer.Serialize(pb, feed);
                return pb.ToArray();
            }
            // A bus on T1, then a bus out of service, which reports its position with no trip descriptor.
            var running = new FeedEntity { Vehicle = new VehiclePosition { Trip = new TripDescriptor { TripId = "T1" }, Vehicle = new VehicleDescriptor { Id = "bus8" } } };
            var parked = new FeedEntity { Vehicle = new VehiclePosition { Vehicle = new VehicleDescriptor { Id = "bus9" } } };
            using var server = new FeedServer(new() { ["/gtfs.zip"] = zip, ["/trips.pb"] = Feed(), ["/vehicles.pb"] = Feed(running, parked) });
            var log = new ExtensionsLog();
            var provider = new GtfsDataProvider(new HttpClient(), NewCache(log), log);
            provider.SetConfiguration(new DataProviderConfiguration
            {
                Id = 9018,
                ConfigurationValues =
                {
                    new DataProviderConfigurationValue { Key = BaseGtfsDataProvider<GtfsTransportData, GtfsTripData, GtfsRouteData<GtfsTripData>, GtfsServiceDisruption, GtfsTransportMessage>.GTFS_URL, Value = server.Url + "gtfs.zip" },
                    new DataProviderConfigurationValue { Key = BaseGtfsDataProvider<GtfsTransportData, GtfsTripData, GtfsRouteData<GtfsTripData>, GtfsServiceDisruption, GtfsTransportMessage>.GTFS_RT_URL, Value = server.Url + "trips.pb" },
                    new DataProviderConfigurationValue { Key = BaseGtfsDataProvider<GtfsTransportData, GtfsTripData, GtfsRouteData<GtfsTripData>, GtfsServiceDisruption, GtfsTransportMessage>.GTFS_RT_VEHICLE_POSITIONS_URL, Value = server.Url + "vehicles.pb" },
                }
            });

            // The asserts expect T1 and an empty log, so the vehicle with no trip has to be passed
            // over without failing the vehicle fetch or the running bus's trip.
            var data = (GtfsTransportData)await provider.GetDataForClipAsync(new TransportClip { StopsFilters = { "S1" }, MinutesBeforeNextTrips = 120, NextTripsCount = 5 }, null);

            Assert.Equal("T1", Assert.Single(data.Routes.SelectMany(r => r.Trips)).Id);
            Assert.Empty(log.Errors);
        }
    }
}
