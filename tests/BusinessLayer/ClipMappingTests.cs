using System.Linq;
using System.Threading.Tasks;
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.Playlists;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Playlist.Clips;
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
            using var scope = fixture.Container.CreateScope();
            var services = scope.ServiceProvider.GetRequiredService<PlaylistServices>();
            var playlist = new PlaylistDefinition { Name = "Lobby", EntityState = EntityState.Added };
            Assert.Equal(SaveResultTypes.Created, (await services.SavePlaylistAsync(playlist)).Result);

            var media = new MediaClip { PlaylistId = playlist.Id, ClipTitle = "Video", PlayLength = 25, EntityState = EntityState.Added };
            var web = new WebPageClip { PlaylistId = playlist.Id, ClipTitle = "Menu", Url = "http://127.0.0.1/menu", EntityState = EntityState.Added };
            Assert.NotEqual(SaveResultTypes.Failed, (await services.SaveClipsAsync(new Clip[] { media, web }, false)).Result);

            var clips = (await services.GetClipsForPlaylistAsync(playlist.Id)).ToList();
            Assert.Equal(2, clips.Count);
            Assert.Equal(25u, Assert.Single(clips.OfType<MediaClip>()).PlayLength);
            Assert.Equal("Menu", Assert.Single(clips.OfType<WebPageClip>()).ClipTitle);
        }
    }
}
