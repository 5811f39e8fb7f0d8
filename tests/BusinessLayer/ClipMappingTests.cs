/*
 * Two tests on PlaylistServices over a fresh fixture each. The first saves a media clip and a web
 * page clip in one batch, reads them back as their own clip types, then updates the web page clip
 * and checks its table still holds one row. The second saves weather, external data and parking
 * clips, whose settings live in rows of their own or in child lists, and checks those settings
 * come back on read.
 */
using System.Linq;
using System.Threading.Tasks;
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.Playlists;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Playlist.Clips;
using EntityState = Calvora.Common.EntityState;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Program.Tests.BusinessLayer
{
    public class ClipMappingTests : System.IDisposable
    {
        private readonly BusinessLayerFixture fixture = new BusinessLayerFixture();

        public void Dispose() => fixture.Dispose();

        [Fact]
        public async Task Playlist_clips_are_saved_and_read_back_as_their_clip_types()
        {
            // File 7 must exist before the media clip's FileId refers to it.
            await fixture.SeedAsync(new Calvora.DAL.Entities.File { Id = 7, Filename = "video.mp4", SourceFilename = "video.mp4" });
            using var scope = fixture.Container.CreateScope();
            var services = scope.ServiceProvider.GetRequiredService<PlaylistServices>();
            var playlist = new PlaylistDefinition { Name = "Lobby", EntityState = EntityState.Added };
            // Created shows the playlist was inserted, and its new Id is then used by both clips.
            Assert.Equal(SaveResultTypes.Created, (await services.SavePlaylistAsync(playlist)).Result);

            var media = new MediaClip { PlaylistId = playlist.Id, ClipTitle = "Video", PlayLength = 25, FileId = 7, PlayLengthDeterminedByFile = true, EntityState = EntityState.Added };
            var web = new WebPageClip { PlaylistId = playlist.Id, ClipTitle = "Menu", Url = "http://127.0.0.1/menu", EntityState = EntityState.Added };
            // Any result but Failed passes, since both clips go in one batch.
            Assert.NotEqual(SaveResultTypes.Failed, (await services.SaveClipsAsync(new Clip[] { media, web }, false)).Result);

            var clips = (await services.GetClipsForPlaylistAsync(playlist.Id)).ToList();
            Assert.Equal(2, clips.Count);
            var readMedia = Assert.Single(clips.OfType<MediaClip>());
            // 25u and 7L match PlayLength's unsigned and FileId's long types, so the tuples
            // compare field by field.
            Assert.Equal((25u, 7L, true), (readMedia.PlayLength, readMedia.FileId, readMedia.PlayLengthDeterminedByFile));
            var readWeb = Assert.Single(clips.OfType<WebPageClip>());
            Assert.Equal(("Menu", "http://127.0.0.1/menu"), (readWeb.ClipTitle, readWeb.Url));

            // Saving again updates the kind's row rather than adding a second one.
            readWeb.Url = "http://127.0.0.1/menu2";
            // The object read back is saved again as Modified, so the update goes through the Id
            // that the read filled in.
            readWeb.EntityState = EntityState.Modified;
            Assert.Equal(SaveResultTypes.Updated, (await services.SaveClipAsync(readWeb)).Result);
            // Fetched fresh by the original object's Id, which shows the read kept the same Id and
            // the new Url was stored.
            Assert.Equal("http://127.0.0.1/menu2", ((WebPageClip)await services.GetClipAsync(web.Id)).Url);
            // The table holds only this clip, so a count of one means the update did not add a
            // second row.
            Assert.Equal(1, await scope.ServiceProvider.GetRequiredService<Calvora.DAL.Entities.IxraNix>().WebPageClips.CountAsync());
        }

        [Fact]
        public async Task Clips_with_rows_of_their_own_keep_their_settings_through_save_and_read()
        {
            // Template 5 must exist for the three clips' TemplateId.
            await fixture.SeedAsync(new Calvora.DAL.Entities.Template { Id = 5, Name = "Data", Guid = System.Guid.NewGuid() });
            using var scope = fixture.Container.CreateScope();
            var services = scope.ServiceProvider.GetRequiredService<PlaylistServices>();
            var playlist = new PlaylistDefinition { Name = "Data", EntityState = EntityState.Added };
            await services.SavePlaylistAsync(playlist);
            var clips = new Clip[]
            {
                new WeatherClip { PlaylistId = playlist.Id, TemplateId = 5, FriendlyName = "Montreal", Latitude = 45.5m, Longitude = -73.6m },
                new ExternalDataClip { PlaylistId = playlist.Id, TemplateId = 5, ExternalDataSettings = new() { new Calvora.EvtaVel.Data.ExternalDataSettings { Url = "http://127.0.0.1/menu.csv", DataType = Calvora.EvtaVel.Data.ExternalDataTypes.Csv, ModelDsName = "menu", HasHeaders = true } } },
                new ParkingClip { PlaylistId = playlist.Id, TemplateId = 5, ParkingClipParkings = new() { new ParkingClipParking { ExternalParkingId = "P1" } } },
            };
            foreach (var clip in clips)
            {
                var result = await services.SaveClipAsync(clip);
                // With no exception the message is just the type name, since ?. yields null and
                // null concatenates as empty.
                Assert.True(result.Result != SaveResultTypes.Failed, clip.GetType().Name + result.Exception?.ToString());
            }

            var read = (await services.GetClipsForPlaylistAsync(playlist.Id)).ToList();
            var weather = Assert.Single(read.OfType<WeatherClip>());
            // TemplateId is nullable, so .Value also asserts that it came back set.
            Assert.Equal((45.5m, -73.6m, 5L), (weather.Latitude, weather.Longitude, weather.TemplateId.Value));
            var external = Assert.Single(read.OfType<ExternalDataClip>());
            Assert.Equal(("http://127.0.0.1/menu.csv", true), (external.ExternalDataSettings.Single().Url, external.ExternalDataSettings.Single().HasHeaders));
            // The clip read back has one DataUniqueIdentifiers key, and it is the ModelDsName of
            // its one settings entry.
            Assert.Equal("menu", external.DataUniqueIdentifiers.Keys.Single());
            // The parking child list comes back with its one entry and its external id.
            Assert.Equal("P1", Assert.Single(read.OfType<ParkingClip>()).ParkingClipParkings.Single().ExternalParkingId);
        }
    }
}
