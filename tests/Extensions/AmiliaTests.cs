/*
 * Drives AmiliaScheduleDataProvider against RecordingServer, an HttpListener on a free loopback
 * port that answers fixed JSON by request path. The test feeds it one location, one activity, two
 * occurrences and two reservations. It checks the resource list and the day's schedule entries,
 * first with ShowReservations off and then with it on. Both providers write to one shared
 * ExtensionsLog, which must end up with no errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Calvora.EvtaVel.BusinessLayer.Extensions.Amilia;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Directory;
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.Playlist.Clips;
using Xunit;

namespace Program.Tests.Extensions
{
    /// <summary>Serves fixed answers (text or bytes) by path on 127.0.0.1 and records "METHOD path Authorization" of each request.</summary>
    public sealed class RecordingServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public readonly string Url;
        public readonly List<string> Requests = new();

        public RecordingServer(Dictionary<string, object> answers)
        {
            // Binding to port 0 lets the OS pick a free port, and the probe stops at once so that
            // HttpListener can take the port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(Url);
            listener.Start();
            // Serves requests in the background until Dispose closes the listener.
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    // GetContextAsync throws once the listener is closed, and returning there ends
                    // the loop.
                    try { ctx = await listener.GetContextAsync(); } catch { return; }
                    // The lock guards the list from readers on other threads, and TrimEnd drops
                    // the trailing space when a request has no Authorization header.
                    lock (Requests) Requests.Add($"{ctx.Request.HttpMethod} {ctx.Request.Url.AbsolutePath} {ctx.Request.Headers["Authorization"]}".TrimEnd());
                    var found = answers.TryGetValue(ctx.Request.Url.AbsolutePath, out var body);
                    ctx.Response.StatusCode = found ? 200 : 404;
                    ctx.Response.ContentType = "application/json";
                    // A byte[] answer is sent unchanged, and any other answer is cast to string
                    // and UTF-8 encoded. An unknown path gets a 404 with an empty body.
                    if (found) await ctx.Response.OutputStream.WriteAsync(body as byte[] ?? Encoding.UTF8.GetBytes((string)body));
                    ctx.Response.Close();
                }
            });
        }

        public void Dispose() => listener.Close();
    }

    public class AmiliaTests
    {
        private static AmiliaScheduleDataProvider Provider(string url, string showReservations, ExtensionsLog log)
        {
            var provider = new AmiliaScheduleDataProvider(GtfsTests.NewCache(log), new HttpClient(), log);
            provider.SetConfiguration(new DataProviderConfiguration
            {
                ConfigurationValues =
                {
                    new DataProviderConfigurationValue { Key = "AmiliaApiUrl", Value = url },
                    new DataProviderConfigurationValue { Key = "OrganisationId", Value = "org1" },
                    new DataProviderConfigurationValue { Key = "Timezone", Value = "UTC" },
                    new DataProviderConfigurationValue { Key = "ShowReservations", Value = showReservations },
                }
            });
            return provider;
        }

        [Fact]
        public async Task LocationsActivitiesOccurrencesAndReservationsBecomeScheduleEntries()
        {
            var day = DateTime.UtcNow.Date;
            // Fixes the provider's clock at 08:00 UTC today, so the clip's current day is today.
            DateTimeProvider.Now = () => new DateTimeOffset(day.AddHours(8), TimeSpan.Zero);
            // For example, At(30) is 06:00 UTC tomorrow, because the hour offset runs past
            // midnight.
            string At(int hour) => new DateTimeOffset(day.AddHours(hour), TimeSpan.Zero).ToString("o");
            using var server = new RecordingServer(new()
            {
                ["/fr/org/org1/locations"] = "{\"Items\":[{\"Id\":5,\"Name\":\"Gym\",\"FullName\":\"Main gym\"}]}",
                ["/fr/org/org1/locations/5/activities"] = "{\"Items\":[{\"Id\":11,\"Name\":\"Yoga\",\"Description\":\"Slow\",\"CategoryName\":\"Sport\",\"Status\":\"Active\"}]}",
                ["/fr/org/org1/activities/11/occurrences"] = "{\"Items\":[{\"Id\":100,\"ActivityId\":11,\"Start\":\"" + At(14) + "\",\"End\":\"" + At(15) + "\",\"Location\":{\"Id\":5,\"Name\":\"Gym\"},\"State\":\"Normal\"}," +
                    "{\"Id\":101,\"ActivityId\":11,\"Start\":\"" + At(30) + "\",\"End\":\"" + At(31) + "\",\"Location\":{\"Id\":5,\"Name\":\"Gym\"},\"State\":\"Normal\"}]}",
                ["/fr/org/org1/locations/5/reservations"] = "{\"Items\":[{\"ReservationId\":\"R-1\",\"Title\":\"Party\",\"Start\":\"" + At(10) + "\",\"End\":\"" + At(12) + "\",\"Location\":{\"Id\":5,\"Name\":\"Gym\"},\"BookingType\":{\"Name\":\"Normal\"}}," +
                    "{\"ReservationId\":\"R-2\",\"Title\":\"Buffer\",\"Start\":\"" + At(12) + "\",\"End\":\"" + At(13) + "\",\"Location\":{\"Id\":5,\"Name\":\"Gym\"},\"BookingType\":{\"Name\":\"Tampon\"}}]}",
            });
            var log = new ExtensionsLog();
            // The filter's ExternalId "5" matches the location Id 5 in the answers above.
            var clip = new ScheduleClip { ScheduleLengthType = ScheduleLengthType.CURRENT_DAY, ScheduleClipResourceFilters = { new ScheduleClipResourceFilter { ExternalId = "5" } } };

            var activities = Provider(server.Url, "false", log);
            var room = Assert.Single(await activities.GetResources());
            Assert.Equal("5", room.ExternalId);
            Assert.Equal("Gym", room.NameEn);
            var occurrence = Assert.Single((await activities.GetDataForClipAsync(clip, null)).Scheduling.Entries);
            // The remark carries the activity's CategoryName. With the Timezone set to UTC, the
            // start should be exactly 14:00 of the fixed day.
            Assert.Equal(("Yoga", "Sport", day.AddHours(14)), (occurrence.Title, occurrence.Remark, occurrence.Start));
            Assert.Equal(ScheduleOccurrenceStatusType.Available, occurrence.Status.Single().Status);

            // With ShowReservations set to "1", the single entry is a reservation, so occurrences
            // are not expected in this mode.
            var reservation = Assert.Single((await Provider(server.Url, "1", log).GetDataForClipAsync(clip, null)).Scheduling.Entries);
            Assert.Equal("Party", reservation.Title);
            Assert.Equal(((DirectoryScheduleEntry)reservation).Resource.NameEn, "Gym");
            Assert.Empty(log.Errors);
        }
    }
}
