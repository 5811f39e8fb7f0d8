/*
 * Serves an XML circulation feed through FeedServer and checks the transport data
 * RenravoDataProvider builds for one stop. Train 604 passes CASA and then RABAT, and its times are
 * written relative to a fixed local time that the provider is given as its own now. The clip keeps
 * stop CASA and looks 120 minutes ahead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Calvora.EvtaVel.BusinessLayer.Extensions.Renravo;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Playlist.Clips;
using Xunit;

namespace Program.Tests.Extensions
{
    public class RenravoTests
    {
        [Fact]
        public async Task XmlCirculationsBecomeTrainsAtTheStop()
        {
            var zone = TimeZoneInfo.FindSystemTimeZoneById("Morocco Standard Time");
            // The provider dates the feed's times of day today: it takes a time of its own, 10:00 in Casablanca, so the
            // train 22 minutes ahead stays on the same day.
            var local = new DateTime(2029, 6, 4, 10, 0, 0);
            // Formats times as day/month/year hours:minutes:seconds. For example, At(20) gives
            // 04/06/2029 10:20:00.
            string At(int minutes) => local.AddMinutes(minutes).ToString("dd/MM/yyyy HH:mm:ss");
            // StationArrival is "MA.TNG". The test expects the headsign "TNG".
            var xml = $@"<Root><ST_Circulation><trainNumber>604</trainNumber><IdGamme>AL</IdGamme><StationArrival>MA.TNG</StationArrival><listPoint>
<ST_PointCirculation><PublishId>CASA</PublishId><ArrivalTime>{At(20)}</ArrivalTime><DepartureTime>{At(22)}</DepartureTime><VoieStationnement>3</VoieStationnement></ST_PointCirculation>
<ST_PointCirculation><PublishId>RABAT</PublishId><ArrivalTime>{At(60)}</ArrivalTime><DepartureTime>{At(61)}</DepartureTime></ST_PointCirculation>
</listPoint></ST_Circulation></Root>";
            using var server = new FeedServer(new() { ["/trains.xml"] = Encoding.UTF8.GetBytes(xml) });
            var log = new ExtensionsLog();
            var provider = new RenravoDataProvider(new HttpClient(), GtfsTests.NewCache(log), log);
            // The offset is looked up for that local time in the zone, so the override is exactly
            // 10:00 in Casablanca.
            provider.SetOverrideCurrentTime(new DateTimeOffset(local, zone.GetUtcOffset(local)));
            provider.SetConfiguration(new DataProviderConfiguration { Id = 9036, ConfigurationValues = { new DataProviderConfigurationValue { Key = "XmlUrl", Value = server.Url + "trains.xml" } } });
            // Keeps stop CASA, looks 120 minutes ahead for up to 5 trips, and asks for no
            // messages.
            var clip = new TransportClip { StopsFilters = { "CASA" }, MinutesBeforeNextTrips = 120, NextTripsCount = 5, RetrieveMessages = false };

            var data = (RenravoTransportData)await provider.GetDataForClipAsync(clip, null);

            var route = Assert.Single(data.Routes);
            Assert.Equal("604", route.RouteShortName);
            Assert.Equal("TNG", route.Headsign);
            var trip = Assert.Single(route.Trips);
            // The next stop is the point after CASA in listPoint.
            Assert.Equal("RABAT", trip.NextStopCode);
            // The platform comes from CASA's VoieStationnement. The RABAT point has none.
            Assert.Equal("3", trip.Platform);
        }
    }
}
