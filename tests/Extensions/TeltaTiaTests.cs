/*
 * Calls TeltaTiaDataProvider against a RecordingServer that serves a client-credentials token, the
 * stop list (/arrets) and the passages (/passages). The checks cover the route built for stop 101
 * with its platform and wing, the two trips, the one message, a single token request, and the
 * Bearer token sent on both data calls.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Calvora.EvtaVel.BusinessLayer.Extensions.TeltaTia;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Playlist.Clips;
using Xunit;

namespace Program.Tests.Extensions
{
    public class TeltaTiaTests
    {
        [Fact]
        public async Task StopsAndTripsAreFetchedWithTheClientCredentialsToken()
        {
            // An unsigned JWT, which the token client reads without validation.
            string Part(string json) => Convert.ToBase64String(Encoding.UTF8.GetBytes(json)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            // Header and payload, then an empty signature after the last dot. The exp claim is one
            // hour from now in Unix seconds.
            var token = Part("{\"alg\":\"none\"}") + "." + Part("{\"exp\":" + DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeSeconds() + "}") + ".";
            using var server = new RecordingServer(new()
            {
                ["/token"] = "{\"access_token\":\"" + token + "\",\"token_type\":\"Bearer\",\"expires_in\":3600}",
                ["/arrets"] = "{\"arrets\":[{\"terminus\":{\"aile\":\"A\",\"quai\":\"3\"},\"optc\":\"IXVIRO\",\"arret\":\"101\",\"lignes\":[{\"ligne\":\"12\",\"direction\":\"N\"}]}]}",
                ["/passages"] = "{\"status\":{\"code\":\"Success\"},\"messages\":[{\"optc\":\"IXVIRO\",\"arret\":\"101\",\"date\":\"20260105\",\"texte\":\"Detour\"}],\"passages\":[" +
                    "{\"optc\":\"IXVIRO\",\"arret\":\"101\",\"ligne\":\"12\",\"direction\":\"N\",\"destination\":\"Nord\",\"horaire\":\"9:05\",\"accessibilite\":true,\"reel\":true}," +
                    "{\"optc\":\"IXVIRO\",\"arret\":\"101\",\"ligne\":\"12\",\"direction\":\"N\",\"destination\":\"Nord\",\"horaire\":\"9:20\",\"accessibilite\":false}]}",
            });
            var log = new ExtensionsLog();
            var provider = new TeltaTiaDataProvider(new HttpClient(), GtfsTests.NewCache(log), log);
            provider.SetConfiguration(new DataProviderConfiguration
            {
                Id = 9032,
                ConfigurationValues =
                {
                    new DataProviderConfigurationValue { Key = "TripsUrl", Value = server.Url + "passages" },
                    new DataProviderConfigurationValue { Key = "StopsUrl", Value = server.Url + "arrets" },
                    new DataProviderConfigurationValue { Key = "AUTH_TokenEndpoint", Value = server.Url + "token" },
                    new DataProviderConfigurationValue { Key = "AUTH_ClientId", Value = "player" },
                    new DataProviderConfigurationValue { Key = "AUTH_ClientSecret", Value = "secret" },
                    new DataProviderConfigurationValue { Key = "AUTH_Scope", Value = "passages" },
                }
            });
            // Keeps stop 101 and groups the trips by route.
            var clip = new TransportClip { StopsFilters = { "101" }, GroupBy = (int)TransportClipGroupBy.Route, NextTripsCount = 5, MinutesBeforeNextTrips = 60, RetrieveMessages = false };

            var data = (TeltaTiaTransportData)await provider.GetDataForClipAsync(clip, null);

            var route = Assert.Single(data.Routes);
            // The platform comes from quai and the wing from aile.
            Assert.Equal(("12", "3", "A"), (route.RouteShortName, route.Platform, route.Wing));
            // Times stay as strings. accessibilite true gives 1 and false gives 2, and a missing
            // reel counts as not live.
            Assert.Equal(new[] { ("9:05", 1, true), ("9:20", 2, false) }, route.Trips.Select(t => (t.DepartureTime, t.WheelchairAccessible, t.IsLive)));
            Assert.Equal("Detour", Assert.Single(data.Messages).Content.Single().Text);
            // The token is fetched once and reused for both the stop and passage requests.
            Assert.Equal(1, server.Requests.Count(r => r.StartsWith("POST /token")));
            // The Authorization header carries the token type as the server sent it, followed by
            // the JWT.
            Assert.Contains("GET /arrets Bearer " + token, server.Requests);
            Assert.Contains("GET /passages Bearer " + token, server.Requests);
            Assert.Empty(log.Errors);
        }
    }
}
