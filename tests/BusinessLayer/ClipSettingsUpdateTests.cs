using System;
using System.Linq;
using System.Threading.Tasks;
using Calvora.EvtaVel.BusinessLayer.Playlists;
using Calvora.EvtaVel.Iclient.Core.Repositories;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Playlist.Clips;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using DalEntities = Calvora.DAL.Entities;
using EntityState = Calvora.Common.EntityState;
using SaveResultTypes = Calvora.Common.SaveResultTypes;

namespace Program.Tests.BusinessLayer
{
    public class ClipSettingsUpdateTests : IDisposable
    {
        private readonly BusinessLayerFixture fixture = new BusinessLayerFixture();

        public void Dispose() => fixture.Dispose();

        [Fact]
        public async Task Player_save_of_a_playlist_update_keeps_its_clip_schedule_languages_field_and_dates()
        {
            await fixture.SeedAsync(new DalEntities.Template { Id = 5, Name = "Full", Guid = Guid.NewGuid(), TemplateInputFields = { new DalEntities.TemplateInputField { Id = 8, FieldName = "Greeting" } } });
            using var scope = fixture.Container.CreateScope();
            var playlists = scope.ServiceProvider.GetRequiredService<PlaylistServices>();
            var playlist = new PlaylistDefinition { Name = "Lobby", EntityState = EntityState.Added };
            await playlists.SavePlaylistAsync(playlist);
            var dates = new DateTime(2025, 1, 1);
            var clip = new WebPageClip { PlaylistId = playlist.Id, ClipTitle = "Page", Url = "http://127.0.0.1/page.html", PlayLength = 10,
                ClipSchedules = { new RecurrenceSettings { ScheduleType = RecurrenceType.Weekly, StartTime = TimeSpan.FromHours(8), EndTime = TimeSpan.FromHours(18), WeeklyPlayOnMonday = true } },
                Languages = { new ClipLanguage { LanguageCode = "fr", Order = 1 }, new ClipLanguage { LanguageCode = "en", Order = 2 } },
                ClipDynamicFieldList = { new ClipDynamicField { DefinitionId = 8, Value = "Bienvenue" } }, ValidityDates = { new ClipDates { StartDate = dates, EndDate = dates.AddYears(5) } } };
            Assert.NotEqual(SaveResultTypes.Failed, (await playlists.SaveClipAsync(clip)).Result);
            // The update of the renamed playlist carries its clips as the player's crawler gets them: the stored ones, through its PlaylistClipsRepository.
            var renamed = await playlists.GetPlaylistAsync(playlist.Id);
            var clips = (await new PlaylistClipsRepository(null, playlists).GetOrFetchAsync(playlist.Id)).List.Cast<Clip>().ToList();
            (renamed.Name, renamed.Clips, renamed.EntityState) = ("Lobby, renamed", clips, EntityState.Modified);
            var saved = await playlists.SavePlaylistAsync(renamed);
            Assert.True(saved.Result == SaveResultTypes.Updated, saved.Exception?.ToString());

            var read = Assert.Single(await playlists.GetClipsForPlaylistAsync(playlist.Id));
            Assert.Equal(("Lobby, renamed", true, "fr,en", "Bienvenue", dates), ((await playlists.GetPlaylistAsync(playlist.Id)).Name, Assert.Single(read.ClipSchedules).WeeklyPlayOnMonday,
                string.Join(",", read.Languages.OrderBy(l => l.Order).Select(l => l.LanguageCode)), Assert.Single(read.ClipDynamicFieldList).Value, Assert.Single(read.ValidityDates).StartDate));
        }
    }
}
