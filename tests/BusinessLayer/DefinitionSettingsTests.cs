/*
 * Tests that stream settings through the players, templates and playlists services and check they
 * are stored, read back, and written into the player definition. The first test saves a display, a
 * template with a dynamic field and a component, a playlist and a media clip, then links them.
 * Saves must run in order because each object needs the Ids of those saved before it. The second
 * test saves a whole player graph fetched at first start, including a scenario and link fields
 * marked Added or Detached, and checks that every part is stored.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer;
using Calvora.EvtaVel.BusinessLayer.Players;
using Calvora.EvtaVel.BusinessLayer.Playlists;
using Calvora.EvtaVel.BusinessLayer.Scenario;
using Calvora.EvtaVel.BusinessLayer.Templates;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Iplayer.ModelDefinition;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Products.Player;
using Calvora.EvtaVel.Template;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using DalEntities = Calvora.DAL.Entities;
using EntityState = Calvora.Common.EntityState;

namespace Program.Tests.BusinessLayer
{
    public class DefinitionSettingsTests : IDisposable
    {
        private readonly BusinessLayerFixture fixture = new BusinessLayerFixture();

        public void Dispose() => fixture.Dispose();

        /// <summary>
        /// Account 3, site 2, player 1 and data group 4 are the Ids the tests' objects refer to.
        /// </summary>
        private Task SeedPlayerAsync() => fixture.SeedAsync(new DalEntities.GroupAccount { Id = 3, Name = "Account" }, new DalEntities.Site { Id = 2, GroupAccountId = 3, Name = "Site" },
            new DalEntities.Player { Id = 1, SiteId = 2, Description = "Player" }, new DalEntities.DataGroup { Id = 4, GroupAccountId = 3, Name = "Media", GroupType = "OTHER" });

        /// <summary>
        /// Awaits a save and fails the test with the save's exception text when the result is
        /// Failed.
        /// </summary>
        private static async Task Saved(Task<SaveResult> save)
        {
            var result = await save;
            Assert.True(result.Result != SaveResultTypes.Failed, result.Exception?.ToString());
        }

        /// <summary>
        /// Monday to Friday, 8 to 18. Saturday and Sunday stay false, which the read-back checks
        /// for Sunday.
        /// </summary>
        private static RecurrenceSettings Weekdays() => new RecurrenceSettings { ScheduleType = RecurrenceType.Weekly, StartTime = TimeSpan.FromHours(8), EndTime = TimeSpan.FromHours(18),
            WeeklyPlayOnMonday = true, WeeklyPlayOnTuesday = true, WeeklyPlayOnWednesday = true, WeeklyPlayOnThursday = true, WeeklyPlayOnFriday = true };

        [Fact]
        public async Task Schedules_languages_fields_themes_and_dates_of_a_clip_and_a_link_are_stored_and_reach_the_definition()
        {
            await SeedPlayerAsync();
            // File 7 is the image the media clip plays.
            await fixture.SeedAsync(new DalEntities.File { Id = 7, DataGroupId = 4, Filename = "pattern.png", SourceFilename = "pattern.png", FileType = (int)Calvora.EvtaVel.Files.FileType.Image });
            using var scope = fixture.Container.CreateScope();
            var sp = scope.ServiceProvider;
            var players = sp.GetRequiredService<PlayersServices>();
            var templates = sp.GetRequiredService<TemplatesServices>();
            var playlists = sp.GetRequiredService<PlaylistServices>();
            var display = new DisplayDefinition { Name = "Left", PlayerId = 1 };
            // The playlist slot's Id "Zone" matches the name of the template component saved
            // below.
            var template = new TemplateDefinition { Name = "Full", Width = 1920, Height = 1080, DataGroupId = 4, Definition = "<Model><Playlist><Id>Zone</Id><Depth>1</Depth></Playlist></Model>" };
            await Saved(players.SaveDisplayAsync(display));
            await Saved(templates.SaveTemplateAsync(template));
            // The field needs the template's Id, so the template must be saved first.
            var field = new DynamicFieldDefinition { TemplateId = template.Id, Name = "Greeting", FieldType = DynamicFieldType.Text, Number = 1 };
            await Saved(templates.SaveDynamicFieldAsync(field));
            var zone = new TemplateComponent { Name = "Zone", TemplateId = template.Id };
            var playlist = new PlaylistDefinition { Name = "Lobby", DataGroupId = 4 };
            await Saved(templates.SaveTemplateComponentAsync(zone));
            await Saved(playlists.SavePlaylistAsync(playlist));
            var dates = new DateTime(2025, 1, 1);
            // Language orders 1 and 2 fix the order in which the languages are expected back: fr,
            // then en.
            var clip = new MediaClip { PlaylistId = playlist.Id, ClipTitle = "Pattern", FileId = 7, PlayLength = 10, ClipSchedules = { Weekdays() },
                Languages = { new ClipLanguage { LanguageCode = "fr", Order = 1 }, new ClipLanguage { LanguageCode = "en", Order = 2 } },
                ClipDynamicFieldList = { new ClipDynamicField { DefinitionId = field.Id, Value = "Bienvenue" } }, ValidityDates = { new ClipDates { StartDate = dates, EndDate = dates.AddYears(5) } } };
            await Saved(playlists.SaveClipAsync(clip));
            // The theme comes with the link as the player fetched it, marked Added.
            var theme = new ColorTheme { Id = 9, Name = "Lobby colors", DataGroupId = 4, EntityState = EntityState.Added,
                Entries = { new ColorThemeEntry { Id = 10, ColorThemeId = 9, EntryNumber = 1, Name = "Primary", EntryValue = "#0055A4", EntityState = EntityState.Added } } };
            // The link needs the display's and the template's Ids. The playlist link below also
            // needs this link's Id, the zone's Id and the playlist's Id.
            var link = new DisplayTemplateLink { DisplayId = display.Id, TemplateId = template.Id, Schedules = { Weekdays() }, ValidityDates = { new DisplayDates { StartDate = dates } },
                DynamicFieldList = { new DisplayTemplateDynamicField { DefinitionId = field.Id, Value = "Welcome" } },
                ColorThemes = { new DisplayTemplateLinkColorTheme { ColorThemeId = 9, ColorTheme = theme, EntityState = EntityState.Added } } };
            await Saved(players.SaveDisplayTemplateLinkAsync(link));
            await Saved(players.SaveDisplayTemplateLinkPlaylistAsync(new DisplayTemplateLinkPlaylist { DisplayLinkId = link.Id, TemplateComponentId = zone.Id, PlaylistId = playlist.Id }));

            // Read back as the server's routes answer them.
            var read = (MediaClip)await playlists.GetClipAsync(clip.Id);
            Assert.Equal((RecurrenceType.Weekly, true, false, TimeSpan.FromHours(8)), (read.ClipSchedules.Single().ScheduleType, read.ClipSchedules[0].WeeklyPlayOnFriday, read.ClipSchedules[0].WeeklyPlayOnSunday, read.ClipSchedules[0].StartTime));
            Assert.Equal(new[] { "fr", "en" }, read.Languages.OrderBy(l => l.Order).Select(l => l.LanguageCode));
            Assert.Equal(dates.AddYears(5), read.ValidityDates.Single().EndDate);
            Assert.Equal("Bienvenue", (await playlists.GetClipDynamicFieldsAsync(clip.Id)).Single().Value);
            var readLink = await players.GetDisplayTemplateLinkAsync(link.Id);
            Assert.True(readLink.Schedules.Single().WeeklyPlayOnMonday);
            Assert.Equal(dates, readLink.ValidityDates.Single().StartDate);
            Assert.Equal("Welcome", (await players.GetDynamicFieldsForTemplateLink(link.Id)).Single().Value);
            Assert.Equal(9, (await players.GetDisplayTemplateLinkColorThemesAsync(link.Id)).Single().ColorThemeId);

            // The definition provider is built from the scope's services with a default
            // PlayerInfo.
            var provider = ActivatorUtilities.CreateInstance<DefinitionProvider>(sp, new PlayerInfo());
            var json = new StringWriter();
            (await provider.GetPlayerDefinitionAsync(display.Id, new IplayerFilePath())).SerializeToJsonStream(json);
            var definition = json.ToString();
            // The theme entry numbered 1 is expected as "themeColor1" with its color.
            foreach (var expected in new[] { "\"Bienvenue\"", "\"Welcome\"", "\"themeColor1\",\"#0055A4\"", "\"Languages\":[\"fr\",\"en\"]" })
                Assert.Contains(expected, definition);
            // The link's play settings and the clip's: a weekly schedule and validity dates each.
            Assert.Equal(2, definition.Split("\"Weekly_PlayOnFriday\":true").Length - 1);
            // More than two pieces means the start date appears at least twice.
            Assert.True(definition.Split("\"StartDate\":\"2025-01-01T00:00:00\"").Length > 2, definition);
        }

        [Fact]
        public async Task Display_fetched_with_its_scenario_and_link_fields_is_stored_with_the_player()
        {
            await SeedPlayerAsync();
            // Template 5 and its input field 8 are stored up front. The link's field refers to
            // field 8.
            await fixture.SeedAsync(new DalEntities.Template { Id = 5, Name = "Evening", Guid = Guid.NewGuid(), TemplateInputFields = { new DalEntities.TemplateInputField { Id = 8, FieldName = "Greeting" } } });
            using var scope = fixture.Container.CreateScope();
            var players = scope.ServiceProvider.GetRequiredService<PlayersServices>();
            // As the entities crawler hands them on at the player's first start: fetched, so marked Added; the scenario
            // carries a data group the player has not stored, and a fetched link's fields come marked Detached.
            var scenario = new DisplayScenario { Id = 6, Name = "Evening", DataGroupId = 7, TemplateId = 5, EntityState = EntityState.Added,
                DataGroup = new DataGroup { Id = 7, GroupType = DataGroupType.scenarios, EntityState = EntityState.Added } };
            var link = new DisplayTemplateLink { Id = 3, DisplayId = 2, TemplateId = 5, EntityState = EntityState.Added,
                DynamicFieldList = { new DisplayTemplateDynamicField { Id = 1, DisplayTemplateLinkId = 3, DefinitionId = 8, Value = "Welcome", EntityState = EntityState.Detached } } };
            var player = new PlayerDefinition { Id = 1, SiteId = 2, Description = "Player", DisplayDevices = new() {
                new DisplayDefinition { Id = 2, PlayerId = 1, Name = "Right", ScenarioId = 6, Scenario = scenario, EntityState = EntityState.Added, TemplateLinks = { link } } } };
            // One save of the player is expected to store its display, the scenario, the link and
            // the Detached link field.
            await Saved(players.SavePlayerAsync(player));

            Assert.Equal(6, (await players.GetDisplayAsync(2)).ScenarioId);
            Assert.Equal("Evening", (await scope.ServiceProvider.GetRequiredService<ScenarioServices>().GetScenarioAsync(6)).Name);
            // The Detached field is still stored and reads back with its value.
            Assert.Equal("Welcome", (await players.GetDynamicFieldsForTemplateLink(3)).Single().Value);
        }
    }
}
