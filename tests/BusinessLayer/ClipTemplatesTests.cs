using System.Threading.Tasks;
using Calvora.EvtaVel.BusinessLayer.Playlists;
using Calvora.EvtaVel.BusinessLayer.Templates;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Template;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using EntityState = Calvora.Common.EntityState;
using SaveResultTypes = Calvora.Common.SaveResultTypes;

namespace Program.Tests.BusinessLayer
{
    public class ClipTemplatesTests : System.IDisposable
    {
        private readonly BusinessLayerFixture fixture = new BusinessLayerFixture();

        public void Dispose() => fixture.Dispose();

        [Fact]
        public async Task Facebook_and_outlook_calendar_clips_store_their_template_fetched_with_them()
        {
            await fixture.SeedAsync(new Calvora.DAL.Entities.GroupAccount { Id = 3, Name = "Account" }, new Calvora.DAL.Entities.DataGroup { Id = 4, GroupAccountId = 3, Name = "Media", GroupType = "OTHER" });
            using var scope = fixture.Container.CreateScope();
            var playlists = scope.ServiceProvider.GetRequiredService<PlaylistServices>();
            var playlist = new PlaylistDefinition { Name = "Lobby", DataGroupId = 4 };
            await playlists.SavePlaylistAsync(playlist);
            // As the player's first sync saves them: each clip holds its own template, not stored yet.
            TemplateDefinition Template(long id) => new TemplateDefinition { Id = id, Name = "Data " + id, Width = 1920, Height = 1080, DataGroupId = 4, Definition = "<Model/>", EntityState = EntityState.Added };
            var clips = new Clip[]
            {
                new FacebookClip { PlaylistId = playlist.Id, TemplateId = 5, Template = Template(5), AmountOfPostsToLoad = 5 },
                new OutlookCalendarClip { PlaylistId = playlist.Id, TemplateId = 6, Template = Template(6), NumberOfDays = 7 },
            };
            foreach (var clip in clips)
                Assert.NotEqual(SaveResultTypes.Failed, (await playlists.SaveClipAsync(clip)).Result);

            var templates = scope.ServiceProvider.GetRequiredService<TemplatesServices>();
            Assert.Equal(("Data 5", "Data 6"), ((await templates.GetTemplateAsync(5)).Name, (await templates.GetTemplateAsync(6)).Name));
        }
    }
}
