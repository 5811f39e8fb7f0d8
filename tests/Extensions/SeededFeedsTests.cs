/*
 * Runs every transport and schedule clip in the seeded "Plug-ins playlist" through its data
 * provider, the way the player does. Each extension's dependency injection types go into a
 * ServiceCollection, together with an HttpClient, the cache and the logger. The Renravo, Amilia
 * and MelraRa clocks are then pinned to one moment. Each clip's data provider configuration is
 * read from the central server fixture, its feed URLs are pointed at the fixture, and its data is
 * fetched through one service scope. The results are keyed by provider name and checked for
 * content.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Calvora.Api.Client;
using Calvora.Common.Extensions;
using Calvora.EvtaVel.Iclient.Extensions;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Caching;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.Playlist.Clips;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Program.Tests.CentralServer;
using Xunit;

namespace Program.Tests.Extensions
{
    internal static class ProviderAssemblies
    {
        /// <summary>
        /// The providers' types are listed once per process, as the player does after loading its
        /// plug-ins: their assemblies are loaded before any test runs.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Load() => _ = new[]
        {
            typeof(Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsDataProvider), typeof(Calvora.EvtaVel.BusinessLayer.Extensions.BusTracker.BusTrackerDataProvider),
            typeof(Calvora.EvtaVel.BusinessLayer.Extensions.CytaRex.CytaRexDataProvider), typeof(Calvora.EvtaVel.BusinessLayer.Extensions.TeltaTia.TeltaTiaDataProvider),
            typeof(Calvora.EvtaVel.BusinessLayer.Extensions.Renravo.RenravoDataProvider), typeof(Calvora.EvtaVel.BusinessLayer.Extensions.Amilia.AmiliaScheduleDataProvider),
            typeof(Calvora.EvtaVel.BusinessLayer.Extensions.MelraRa.MelraRaScheduleDataProvider),
        };
    }

    /// <summary>
    /// IClassFixture gives every test in this class one shared CentralServerFixture.
    /// </summary>
    public class SeededFeedsTests : IClassFixture<CentralServerFixture>
    {
        private readonly CentralServerFixture server;

        public SeededFeedsTests(CentralServerFixture server) => this.server = server;

        [Fact]
        public async Task Seeded_plug_in_clips_get_their_data_from_the_feed_files_through_the_extensions_providers()
        {
            // The player's container as IclientCore fills it: each extension's types by lifetime, and the services its providers take.
            var services = new ServiceCollection();
            var log = new ExtensionsLog();
            // Only each extension's GetDependencyInjectionConfiguration is used here.
            foreach (var type in new IIclientExtension[]
                     {
                         new Calvora.EvtaVel.Iclient.Extensions.Gtfs.GtfsExtension(null), new Calvora.EvtaVel.Iclient.Extensions.BusTracker.BusTrackerExtension(null),
                         new Calvora.EvtaVel.Iclient.Extensions.CytaRex.CytaRexExtension(null), new Calvora.EvtaVel.Iclient.Extensions.TeltaTia.TeltaTiaExtension(null),
                         new Calvora.EvtaVel.Iclient.Extensions.Renravo.RenravoExtension(null), new Calvora.EvtaVel.Iclient.Extensions.Amilia.AmiliaExtension(null),
                         new Calvora.EvtaVel.Iclient.Extensions.MelraRa.MelraRaExtension(null),
                     }.SelectMany(e => e.GetDependencyInjectionConfiguration().Types))
            {
                // SingleInstance maps to a singleton. Any other lifetime is registered as scoped.
                if (type.Lifetime == DependencyInjectionLifetime.SingleInstance) services.AddSingleton(type.AsType, type.Type);
                else services.AddScoped(type.AsType, type.Type);
            }
            services.AddSingleton(new HttpClient());
            services.AddSingleton<ICachingStore>(GtfsTests.NewCache(log));
            services.AddSingleton<ICalvoraLogger>(log);
            using var container = services.BuildServiceProvider();
            // Every provider is resolved from this one scope, so a scoped provider is the same
            // instance each time within it. This is why setting the time on the Renravo provider
            // below carries over to the data calls.
            using var scope = container.CreateScope();
            // The seed's feeds hold fixed hours and dates (Renravo's last train leaves at 22:22 in Casablanca, the schedules'
            // classes are in January 2030): the providers that read them take a time of their own, 10:00 in Casablanca.
            var now = new DateTimeOffset(2029, 6, 4, 10, 0, 0, TimeSpan.FromHours(1));
            scope.ServiceProvider.GetRequiredService<Calvora.EvtaVel.BusinessLayer.Extensions.Renravo.RenravoDataProvider>().SetOverrideCurrentTime(now);
            Calvora.EvtaVel.BusinessLayer.Extensions.Amilia.DateTimeProvider.Now = () => now;
            // MelraRa's clock takes a DateTime, so it gets the offset's clock time without the
            // offset.
            Calvora.EvtaVel.BusinessLayer.Extensions.MelraRa.DateTimeProvider.Now = () => now.DateTime;

            var playlists = new PlaylistsClient(server.Url, server.Api);
            // Playlist group 1 must hold exactly one playlist with this name.
            var playlist = (await playlists.GetPlaylistsInGroupAsync(1)).Single(p => p.Name == "Plug-ins playlist");
            var data = new System.Collections.Generic.Dictionary<string, IDatasourceData>();
            // The transport and schedule plug-ins' clips; the real-estate clip has its own test.
            foreach (var clip in (await playlists.GetPlaylistClipsAsync(playlist.Id)).Where(c => c is TransportClip or ScheduleClip))
            {
                // Every kept clip needs a DataProviderId, because .Value throws when it is null.
                var provider = await new DataProvidersClient(server.Url, server.Api).GetDataProviderAsync(clip.DataProviderId.Value);
                // The seed's feeds are on the stand-in's default port; this one listens elsewhere.
                provider.ConfigurationValues.ForEach(v => v.Value = v.Value.Replace("http://127.0.0.1:5080", server.Url));
                // Keyed by provider name, so a second clip of the same provider would overwrite
                // the first result.
                data[provider.Name] = await provider.GetDataForClipAsync(clip, scope.ServiceProvider);
            }

            // Exactly these seven providers must have produced data.
            Assert.Equal(new[] { "Amilia feed", "BusTracker feed", "CytaRex feed", "Gtfs feed", "MelraRa feed", "Renravo feed", "TeltaTia feed" }, data.Keys.OrderBy(k => k));
            // Serializes a result to JSON and flattens the Trips arrays of all its routes.
            JToken[] Trips(string name) => JObject.FromObject(data[name])["Routes"].SelectMany(r => r["Trips"]).ToArray();
            foreach (var name in new[] { "Gtfs feed", "BusTracker feed", "CytaRex feed", "TeltaTia feed", "Renravo feed" })
                Assert.NotEmpty(Trips(name));
            // At least one GTFS trip must carry an arrival delay of 120.
            Assert.Contains(Trips("Gtfs feed"), t => (int)t["ArrivalDelay"] == 120);
            Assert.Equal("Yoga", ((ScheduleClipData<ScheduleEntry>)data["Amilia feed"]).Scheduling.Entries.First().Title);
            // The schedule feeds are checked through the title of their first entry.
            Assert.Equal("Swim", ((ScheduleClipData<ScheduleEntry>)data["MelraRa feed"]).Scheduling.Entries.First().Title);
        }
    }
}
