/*
 * Checks that eight clip kinds keep their settings through PlaylistServices: it seeds a template
 * and a file, saves two playlists and a weather clip in the nested one, then saves the lobby's
 * clips twice, first as Added and then as Modified. Reading them back checks each kind's fields
 * and that the kind tables hold one row each, not two. EntitiesCrawler then loads the reference
 * clip's target and the playlist clip's nested playlist from the scope's repositories. A second
 * test checks that a Facebook post's Unix-seconds publish time converts to the exact second.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.EvtaVel.BusinessLayer.Playlists;
using Calvora.EvtaVel.Data.Facebook;
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Playlist.Clips;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using DalEntities = Calvora.DAL.Entities;
using EntityState = Calvora.Common.EntityState;

namespace Program.Tests.BusinessLayer
{
    public class ClipKindsTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a class instance per test, so each test gets a fresh fixture, and Dispose
        /// removes its database.
        /// </summary>
        private readonly BusinessLayerFixture fixture = new BusinessLayerFixture();

        public void Dispose() => fixture.Dispose();

        [Fact]
        public async Task Clip_kinds_keep_their_rows_through_the_players_save_read_and_crawl()
        {
            // Template 5 and File 7 are what the clips' TemplateId and FileId refer to, so they
            // must exist before any clip is saved.
            await fixture.SeedAsync(new DalEntities.Template { Id = 5, Name = "Data", Guid = Guid.NewGuid() },
                new DalEntities.File { Id = 7, Filename = "deck.pptx", SourceFilename = "deck.pptx" });
            using var scope = fixture.Container.CreateScope();
            var services = scope.ServiceProvider.GetRequiredService<PlaylistServices>();
            var lobby = new PlaylistDefinition { Name = "Lobby", EntityState = EntityState.Added };
            var nested = new PlaylistDefinition { Name = "Nested", EntityState = EntityState.Added };
            // The playlists' Ids are read from the objects right after these saves, so the saves
            // must write the new keys back into them.
            await services.SavePlaylistAsync(lobby);
            await services.SavePlaylistAsync(nested);
            // The weather clip sits in the nested playlist, so the lobby reaches it in two ways:
            // directly through the reference clip and through the playlist clip.
            var weather = new WeatherClip { PlaylistId = nested.Id, TemplateId = 5, Latitude = 45.5m, Longitude = -73.6m };
            // Saved before the list is built, so weather.Id is set when the reference clip takes
            // it as its target.
            await services.SaveClipAsync(weather);
            var clips = new Clip[]
            {
                new GoogleClip { PlaylistId = lobby.Id, Url = "http://127.0.0.1/slides" },
                new LiveStreamClip { PlaylistId = lobby.Id, Url = "http://127.0.0.1/live.m3u8", LiveStreamType = LiveStreamType.DASH, IsAudio = true },
                new InputSourceClip { PlaylistId = lobby.Id, InputType = InputSourceType.HDMI2 },
                new Office365Clip { PlaylistId = lobby.Id, Url = "http://127.0.0.1/deck.pptx", FileId = 7, FileName = "deck.pptx", FileExtension = ".pptx" },
                new OutlookCalendarClip { PlaylistId = lobby.Id, TemplateId = 5, ScheduleLengthType = ScheduleLengthType.CUSTOM, NumberOfDays = 3,
                    OutlookCalendarClipResourceFilters = { new OutlookCalendarClipResourceFilter { ExternalId = "room1" } } },
                new FacebookClip { PlaylistId = lobby.Id, TemplateId = 5, AmountOfPostsToLoad = 5, PeriodToDisplay = PeriodToDisplay.LastXDays, NumberOfDays = 30 },
                new ReferenceClip { PlaylistId = lobby.Id, TargetClipId = weather.Id },
                new PlaylistClip { PlaylistId = lobby.Id, PlaylistClipPlaylistId = nested.Id },
            };
            // Saved twice, as the player saves each update of a clip: the second save updates the rows.
            for (var i = 0; i < 2; i++)
                foreach (var clip in clips)
                {
                    // The second pass saves the same objects, which by now carry the Ids from the
                    // first save, so it has to update their rows.
                    clip.EntityState = i == 0 ? EntityState.Added : EntityState.Modified;
                    var result = await services.SaveClipAsync(clip);
                    // On failure the message is the clip's type name followed by the exception
                    // text, naming which kind broke.
                    Assert.True(result.Result != SaveResultTypes.Failed, clip.GetType().Name + result.Exception);
                }

            // Only the lobby's clips come back; the weather clip belongs to the nested playlist.
            var read = (await services.GetClipsForPlaylistAsync(lobby.Id)).ToList();
            Assert.Equal("http://127.0.0.1/slides", read.OfType<GoogleClip>().Single().Url);
            var live = read.OfType<LiveStreamClip>().Single();
            Assert.Equal(("http://127.0.0.1/live.m3u8", LiveStreamType.DASH, true), (live.Url, live.LiveStreamType, live.IsAudio));
            Assert.Equal(InputSourceType.HDMI2, read.OfType<InputSourceClip>().Single().InputType);
            var office = read.OfType<Office365Clip>().Single();
            // 7L matches FileId's long type, so both tuples have the same type and compare field
            // by field.
            Assert.Equal(("http://127.0.0.1/deck.pptx", 7L, "deck.pptx"), (office.Url, office.FileId, office.FileName));
            var outlook = read.OfType<OutlookCalendarClip>().Single();
            Assert.Equal((5L, ScheduleLengthType.CUSTOM, 3, "room1"), (outlook.TemplateId.Value, outlook.ScheduleLengthType, outlook.NumberOfDays, outlook.OutlookCalendarClipResourceFilters.Single().ExternalId));
            var facebook = read.OfType<FacebookClip>().Single();
            Assert.Equal((5L, 5, PeriodToDisplay.LastXDays, 30), (facebook.TemplateId.Value, facebook.AmountOfPostsToLoad, facebook.PeriodToDisplay, facebook.NumberOfDays));
            var context = scope.ServiceProvider.GetRequiredService<DalEntities.IxraNix>();
            // With one clip of each kind, a count of one per table shows the Modified pass updated
            // the rows instead of inserting new ones.
            Assert.Equal((1, 1, 1), (await context.OutlookCalendarClipResourceFilters.CountAsync(), await context.Office365Clips.CountAsync(), await context.InputSourceClips.CountAsync()));

            // The definition provider reaches the reference's target and the nested playlist's clips through the crawl.
            var crawler = new EntitiesCrawler { AllowFetch = false, IgnoreMissingRepositories = true };
            var reference = read.OfType<ReferenceClip>().Single();
            var playlistClip = read.OfType<PlaylistClip>().Single();
            // The crawler gets the scope's repository provider, so it reads through the same scope
            // as the services above.
            await crawler.LoadRelatedEntitiesAsync(reference, scope.ServiceProvider.GetRequiredService<IRepositoryProvider>());
            await crawler.LoadRelatedEntitiesAsync(playlistClip, scope.ServiceProvider.GetRequiredService<IRepositoryProvider>());
            // The target comes back as a WeatherClip with its latitude, so its weather row was
            // loaded with it.
            Assert.Equal(45.5m, Assert.IsType<WeatherClip>(reference.TargetClip).Latitude);
            // The nested playlist's clips are loaded too, and its only clip is the weather clip
            // saved at the start.
            Assert.Equal(weather.Id, Assert.IsType<WeatherClip>(playlistClip.PlaylistClipPlaylist.Clips.Single()).Id);
        }

        [Fact]
        public void Facebook_post_scheduled_for_a_present_day_second_keeps_that_second()
        {
            var post = Newtonsoft.Json.JsonConvert.DeserializeObject<FacebookPost>("{\"id\":\"4_7\",\"scheduled_publish_time\":1714557723}");

            // 1714557723 seconds after the epoch: 1 May 2024 starts at 1714521600, and the
            // remaining 36123 seconds are 10:02:03 UTC, so the expected value keeps the exact
            // second.
            Assert.Equal(new DateTimeOffset(2024, 5, 1, 10, 2, 3, TimeSpan.Zero), DateTimeOffset.UnixEpoch.AddSeconds(post.scheduled_publish_time));
        }
    }
}
