/*
 * Checks that updates arriving the way the player's sync delivers them save over what is already
 * stored. The cases are a clip, its playlist and its template, and playlists that hold schedule,
 * real estate and web page clips with their child lists. Each test first stores the starting rows,
 * then builds the update by reading back through PlaylistServices, TemplatesServices or the client
 * repositories. It sets EntityState by hand, saves, and reads again to compare. Most tests use the
 * per-test fixture field; the real estate test builds its own fixture with a mapper registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calvora.EvtaVel.BusinessLayer.Playlists;
using Calvora.EvtaVel.BusinessLayer.Templates;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.RealEstate;
using Calvora.EvtaVel.Iclient.Core.Repositories;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Template;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using DalEntities = Calvora.DAL.Entities;
using EntityState = Calvora.Common.EntityState;
using SaveResultTypes = Calvora.Common.SaveResultTypes;

namespace Program.Tests.BusinessLayer
{
    public class PlaylistUpdateTests : System.IDisposable
    {
        private readonly BusinessLayerFixture fixture = new BusinessLayerFixture();

        public void Dispose() => fixture.Dispose();

        [Fact]
        public async Task Update_of_an_external_data_clip_its_playlist_and_its_template_saves_over_the_stored_template()
        {
            // Account 3 and data group 4 are needed for the playlist and for the template that the
            // clip brings along.
            await fixture.SeedAsync(new Calvora.DAL.Entities.GroupAccount { Id = 3, Name = "Account" }, new Calvora.DAL.Entities.DataGroup { Id = 4, GroupAccountId = 3, Name = "Media", GroupType = "OTHER" });
            using var scope = fixture.Container.CreateScope();
            var playlists = scope.ServiceProvider.GetRequiredService<PlaylistServices>();
            var templates = scope.ServiceProvider.GetRequiredService<TemplatesServices>();
            var playlist = new PlaylistDefinition { Name = "Lobby", DataGroupId = 4 };
            await playlists.SavePlaylistAsync(playlist);
            // The first sync stores the clip with its template, fetched with it.
            var clip = new ExternalDataClip
            {
                PlaylistId = playlist.Id, ClipTitle = "Rates", PlayLength = 10, TemplateId = 5,
                Template = new TemplateDefinition { Id = 5, Name = "Data", Width = 1920, Height = 1080, DataGroupId = 4, Definition = "<Model/>", EntityState = EntityState.Added },
                ExternalDataSettings = new List<ExternalDataSettings> { new ExternalDataSettings { Url = "http://127.0.0.1/rates.json", DataType = ExternalDataTypes.Json, ModelDsName = "rates" } },
            };
            // The template is marked Added, so this first save stores it together with the clip.
            Assert.NotEqual(SaveResultTypes.Failed, (await playlists.SaveClipAsync(clip)).Result);
            // An update holds the stored template as the player's crawler gets it: read back through its TemplateRepository.
            var storedTemplate = new TemplateRepository(null, templates);
            // Each call reads the clip afresh, renames it and puts in the template as the
            // repository returns it. The clip is marked Modified, and the template is a new
            // object, not the one first saved.
            async Task<Clip> Changed(string title)
            {
                var read = await playlists.GetClipAsync(clip.Id);
                (read.ClipTitle, read.Template, read.EntityState) = (title, (TemplateDefinition)await storedTemplate.GetAsync(5L, default), EntityState.Modified);
                return read;
            }

            // First update: the clip alone.
            var savedClip = await playlists.SaveClipAsync(await Changed("Rates, renamed"));
            var renamed = await playlists.GetPlaylistAsync(playlist.Id);
            (renamed.Name, renamed.Clips, renamed.EntityState) = ("Lobby, renamed", new List<Clip> { await Changed("Rates, renamed again") }, EntityState.Modified);
            var savedPlaylist = await playlists.SavePlaylistAsync(renamed);
            // The template's own update, as fetched: unchanged but for its root.
            var template = await templates.GetTemplateAsync(5);
            TemplateRepository.SetEntityState(template, EntityState.Unchanged);
            (template.Name, template.EntityState) = ("Data, renamed", EntityState.Modified);
            var savedTemplate = await templates.SaveTemplateAsync(template);

            // All three saves must report Updated, not Created or Failed.
            Assert.Equal((SaveResultTypes.Updated, SaveResultTypes.Updated, SaveResultTypes.Updated), (savedClip.Result, savedPlaylist.Result, savedTemplate.Result));
            Assert.Equal(("Lobby, renamed", "Rates, renamed again"), ((await playlists.GetPlaylistAsync(playlist.Id)).Name, (await playlists.GetClipAsync(clip.Id)).ClipTitle));
            // After the template's rename, the playlist still holds one clip, and that clip still
            // points at template 5.
            Assert.Equal(("Data, renamed", 5L), ((await templates.GetTemplateAsync(5)).Name, Assert.Single(await playlists.GetClipsForPlaylistAsync(playlist.Id)).TemplateId.Value));
        }

        [Fact]
        public async Task Update_of_a_playlist_holding_a_schedule_clip_with_a_resource_filter_saves()
        {
            // A raw template row is seeded, so the clip's TemplateId refers to a stored template.
            await fixture.SeedAsync(new Calvora.DAL.Entities.Template { Id = 5, Name = "Data", Guid = System.Guid.NewGuid() });
            using var scope = fixture.Container.CreateScope();
            var playlists = scope.ServiceProvider.GetRequiredService<PlaylistServices>();
            var playlist = new PlaylistDefinition { Name = "Plug-ins", EntityState = EntityState.Added };
            await playlists.SavePlaylistAsync(playlist);
            // The clip holds a single resource filter, with ExternalId "5".
            var clip = new ScheduleClip { PlaylistId = playlist.Id, TemplateId = 5, ScheduleClipResourceFilters = { new ScheduleClipResourceFilter { ExternalId = "5" } } };
            Assert.NotEqual(SaveResultTypes.Failed, (await playlists.SaveClipAsync(clip)).Result);
            // Each update of the playlist carries its clips as stored, the second one the clips the first saved.
            foreach (var name in new[] { "Plug-ins, renamed", "Plug-ins, renamed again" })
            {
                var renamed = await playlists.GetPlaylistAsync(playlist.Id);
                (renamed.Name, renamed.Clips, renamed.EntityState) = (name, (await playlists.GetClipsForPlaylistAsync(playlist.Id)).ToList(), EntityState.Modified);
                Assert.Equal(SaveResultTypes.Updated, (await playlists.SavePlaylistAsync(renamed)).Result);
            }

            Assert.Equal("Plug-ins, renamed again", (await playlists.GetPlaylistAsync(playlist.Id)).Name);
            // After two updates there is still one clip, and it holds one filter with the same
            // ExternalId.
            Assert.Equal("5", Assert.Single(((ScheduleClip)Assert.Single(await playlists.GetClipsForPlaylistAsync(playlist.Id))).ScheduleClipResourceFilters).ExternalId);
        }

        [Fact]
        public async Task Update_of_a_playlist_holding_a_real_estate_clip_with_filters_saves()
        {
            // This test builds its own fixture with the mapper from RealEstateServicesTests
            // registered; using disposes it at the end.
            using var realEstate = new BusinessLayerFixture(s => s.AddSingleton(Program.Tests.RealEstate.RealEstateServicesTests.CreateMapper()));
            await realEstate.SeedAsync(new Calvora.DAL.Entities.Template { Id = 5, Name = "Data", Guid = System.Guid.NewGuid() });
            using var scope = realEstate.Container.CreateScope();
            var playlists = scope.ServiceProvider.GetRequiredService<PlaylistServices>();
            var playlist = new PlaylistDefinition { Name = "Plug-ins", EntityState = EntityState.Added };
            await playlists.SavePlaylistAsync(playlist);
            // The clip has one filter: open transaction status IN "true".
            var clip = new RealEstateClip(PlaylistClipSubType.RealEstateTransactionCount) { PlaylistId = playlist.Id, TemplateId = 5, Filters = { ImmoDataFilter.CreateImmoDataFilter(ImmoFilterObjectType.TRANSACTIONS_STATUS_OPEN, ImmoFilterCondition.IN, "true") } };
            Assert.NotEqual(SaveResultTypes.Failed, (await playlists.SaveClipAsync(clip)).Result);
            // The update carries the clip as the player's crawler gets it, matched with the stored one, its filter with the stored filter's id.
            var renamed = await playlists.GetPlaylistAsync(playlist.Id);
            var read = await playlists.GetClipAsync(clip.Id);
            // The clip is marked Unchanged, so only the playlist itself is modified.
            read.EntityState = EntityState.Unchanged;
            (renamed.Name, renamed.Clips, renamed.EntityState) = ("Plug-ins, renamed", new List<Clip> { read }, EntityState.Modified);
            Assert.Equal(SaveResultTypes.Updated, (await playlists.SavePlaylistAsync(renamed)).Result);

            Assert.Equal("Plug-ins, renamed", (await playlists.GetPlaylistAsync(playlist.Id)).Name);
            // The single clip keeps its single filter value after the playlist update.
            Assert.Equal("true", Assert.Single(((RealEstateClip)Assert.Single(await playlists.GetClipsForPlaylistAsync(playlist.Id))).Filters).FilterValue);
        }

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
            // Each clip is saved on its own and must not fail.
            foreach (var clip in clips)
                Assert.NotEqual(SaveResultTypes.Failed, (await playlists.SaveClipAsync(clip)).Result);

            var templates = scope.ServiceProvider.GetRequiredService<TemplatesServices>();
            // Both templates now exist, under ids 5 and 6, with the names the clips carried.
            Assert.Equal(("Data 5", "Data 6"), ((await templates.GetTemplateAsync(5)).Name, (await templates.GetTemplateAsync(6)).Name));
        }

        [Fact]
        public async Task Player_save_of_a_playlist_update_keeps_its_clip_schedule_languages_field_and_dates()
        {
            // Template 5 comes with input field 8, which the clip's dynamic field names as its
            // DefinitionId.
            await fixture.SeedAsync(new DalEntities.Template { Id = 5, Name = "Full", Guid = Guid.NewGuid(), TemplateInputFields = { new DalEntities.TemplateInputField { Id = 8, FieldName = "Greeting" } } });
            using var scope = fixture.Container.CreateScope();
            var playlists = scope.ServiceProvider.GetRequiredService<PlaylistServices>();
            var playlist = new PlaylistDefinition { Name = "Lobby", EntityState = EntityState.Added };
            await playlists.SavePlaylistAsync(playlist);
            var dates = new DateTime(2025, 1, 1);
            // The clip carries one weekly schedule, two languages with an order, one dynamic field
            // and one validity range, all of which must survive the update.
            var clip = new WebPageClip { PlaylistId = playlist.Id, ClipTitle = "Page", Url = "http://127.0.0.1/page.html", PlayLength = 10,
                ClipSchedules = { new RecurrenceSettings { ScheduleType = RecurrenceType.Weekly, StartTime = TimeSpan.FromHours(8), EndTime = TimeSpan.FromHours(18), WeeklyPlayOnMonday = true } },
                Languages = { new ClipLanguage { LanguageCode = "fr", Order = 1 }, new ClipLanguage { LanguageCode = "en", Order = 2 } },
                ClipDynamicFieldList = { new ClipDynamicField { DefinitionId = 8, Value = "Bienvenue" } }, ValidityDates = { new ClipDates { StartDate = dates, EndDate = dates.AddYears(5) } } };
            Assert.NotEqual(SaveResultTypes.Failed, (await playlists.SaveClipAsync(clip)).Result);
            // The update of the renamed playlist carries its clips as the player's crawler gets them: the stored ones, through its PlaylistClipsRepository.
            var renamed = await playlists.GetPlaylistAsync(playlist.Id);
            // The repository's list holds the stored clips; Cast turns them into the Clip list the
            // playlist takes.
            var clips = (await new PlaylistClipsRepository(null, playlists).GetOrFetchAsync(playlist.Id)).List.Cast<Clip>().ToList();
            (renamed.Name, renamed.Clips, renamed.EntityState) = ("Lobby, renamed", clips, EntityState.Modified);
            var saved = await playlists.SavePlaylistAsync(renamed);
            // The exception text is shown when the save does not report Updated.
            Assert.True(saved.Result == SaveResultTypes.Updated, saved.Exception?.ToString());

            var read = Assert.Single(await playlists.GetClipsForPlaylistAsync(playlist.Id));
            // Languages are joined after sorting by Order, so "fr,en" shows that both are kept in
            // their order.
            Assert.Equal(("Lobby, renamed", true, "fr,en", "Bienvenue", dates), ((await playlists.GetPlaylistAsync(playlist.Id)).Name, Assert.Single(read.ClipSchedules).WeeklyPlayOnMonday,
                string.Join(",", read.Languages.OrderBy(l => l.Order).Select(l => l.LanguageCode)), Assert.Single(read.ClipDynamicFieldList).Value, Assert.Single(read.ValidityDates).StartDate));
        }
    }
}
