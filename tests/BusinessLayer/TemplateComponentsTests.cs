/*
 * Checks how a player definition is saved with its displays, template links and components, and
 * how that stored data is read back. Components of six kinds all carry id 1, and the
 * EntitiesCrawler must still load each one with its settings. DefinitionProvider then keys the
 * data of each component by the name of its template component. Further tests cover a directory
 * component with no directory picked, finding the display of a link for update packages, and
 * saving a display again when its link holds components with filters.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.EvtaVel.BusinessLayer;
using Calvora.EvtaVel.BusinessLayer.Players;
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.RealEstate;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Iplayer.ModelDefinition;
using Calvora.EvtaVel.MotionDetection;
using Calvora.EvtaVel.Products.Player;
using Calvora.EvtaVel.Template;
using Calvora.EvtaVel.TextToSpeech;
using Calvora.EvtaVel.Transport;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using DalEntities = Calvora.DAL.Entities;
using DirectoryComponent = Calvora.EvtaVel.Data.Directory.DirectoryComponent;
using EntityState = Calvora.Common.EntityState;

namespace Program.Tests.BusinessLayer
{
    public class TemplateComponentsTests : IDisposable
    {
        /// <summary>
        /// A fixture with no extra services, shared by the tests that do not build their own.
        /// </summary>
        private readonly BusinessLayerFixture fixture = new BusinessLayerFixture();

        public void Dispose() => fixture.Dispose();

        [Fact]
        public async Task Components_of_a_display_link_are_stored_with_the_player_and_read_back_with_their_settings_and_data()
        {
            // The template and its components are stored with the template before the link's components.
            await fixture.SeedAsync(new DalEntities.GroupAccount { Id = 3, Name = "Account" }, new DalEntities.Site { Id = 2, GroupAccountId = 3, Name = "Site" },
                new DalEntities.Template { Id = 5, Name = "Full screen", Guid = Guid.NewGuid(), Definition = "<Model></Model>" },
                new DalEntities.Directory { Id = 4, Name = "Building", GroupAccountId = 3 });
            // Range(11, 6) seeds template components 11 to 16, named Zone11 to Zone16, one for
            // each component kind below.
            await fixture.SeedAsync(Enumerable.Range(11, 6).Select(i => (object)new DalEntities.TemplateComponent { Id = i, Name = "Zone" + i, TemplateId = 5 }).ToArray());
            // The fixture's server answers /rates.json with this JSON, at the ServerUrl the
            // external data component points to.
            fixture.Served["/rates.json"] = ("application/json", "{\"Rate\": 1.35}"u8.ToArray());
            using var scope = fixture.Container.CreateScope();
            var sp = scope.ServiceProvider;
            // Builds the template component of a zone with the same id and name as the seeded one.
            TemplateComponent Zone(long id, TemplateComponentTypes type) => new TemplateComponent { Id = id, Name = "Zone" + id, TemplateId = 5, ComponentType = type };
            // As /api/displaylinks/1/components answers (one table a kind, so each has id 1, with its template
            // component), handed on as the player's first load saves them: Added.
            var link = new DisplayTemplateLink { Id = 1, DisplayId = 1, TemplateId = 5, EntityState = EntityState.Added, Components = {
                new WebFrameComponent { Id = 1, TemplateComponentId = 11, TemplateComponent = Zone(11, TemplateComponentTypes.WebComponent), Url = "http://127.0.0.1/page" },
                new DirectoryComponent { Id = 1, TemplateComponentId = 12, TemplateComponent = Zone(12, TemplateComponentTypes.Directory), DirectoryId = 4 },
                new ExternalDataComponent { Id = 1, TemplateComponentId = 13, TemplateComponent = Zone(13, TemplateComponentTypes.ExternalData),
                    ExternalDataSettings = new ExternalDataSettings { DataType = ExternalDataTypes.Json, RefreshRate = 60, Url = fixture.ServerUrl + "/rates.json" } },
                new TransportComponent { Id = 1, TemplateComponentId = 14, TemplateComponent = Zone(14, TemplateComponentTypes.Transport),
                    StopsFilters = { "S1" }, RoutesFilters = { new TransportComponentRouteFilter { Id = 1, TransportComponentId = 1, RouteId = "R1" } } },
                new TextToSpeechComponent { Id = 1, TemplateComponentId = 15, TemplateComponent = Zone(15, TemplateComponentTypes.TextToSpeech),
                    Voices = { new VoiceProfile { LanguageCode = "fr-CA", Voice = "fr-CA-SylvieNeural" } } },
                new MotionDetectionComponent { Id = 1, TemplateComponentId = 16, TemplateComponent = Zone(16, TemplateComponentTypes.MotionDetection), Address = "127.0.0.1:5661" } } };
            // Sets the link id and the Added state on every component, so each is inserted along
            // with the link.
            link.Components.ForEach(c => { c.TemplateLinkId = 1; c.EntityState = EntityState.Added; });
            var player = new PlayerDefinition { Id = 1, SiteId = 2, Description = "Player", DisplayDevices = { new DisplayDefinition { Id = 1, PlayerId = 1, Name = "Left",
                EntityState = EntityState.Added, TemplateLinks = { link } } } };
            // Saves player, display, link and all six components in one call; on failure the
            // assert shows the exception.
            var saved = await sp.GetRequiredService<PlayersServices>().SavePlayerAsync(player);
            Assert.True(saved.Result != SaveResultTypes.Failed, saved.Exception?.ToString());

            // Read back as the player's crawler loads a stored link: the kinds share an id, each is kept.
            var read = new DisplayTemplateLink { Id = 1 };
            // A link holding only its id is filled from the local store by the crawler, the way
            // the player reads a stored link.
            await new EntitiesCrawler { AllowFetch = false, IgnoreMissingRepositories = true }.LoadRelatedEntitiesAsync(read, sp.GetRequiredService<IRepositoryProvider>());
            // Keying by template component name throws on a duplicated name, and each lookup below
            // throws on a missing one, so together they check that all six components came back.
            var stored = read.Components.ToDictionary(c => c.TemplateComponent.Name);
            Assert.Equal("http://127.0.0.1/page", ((WebFrameComponent)stored["Zone11"]).Url);
            // The directory component keeps the directory seeded as id 4.
            Assert.Equal(4, ((DirectoryComponent)stored["Zone12"]).DirectoryId);
            Assert.Equal(fixture.ServerUrl + "/rates.json", ((ExternalDataComponent)stored["Zone13"]).ExternalDataSettings.Url);
            Assert.Equal(("S1", "R1"), (((TransportComponent)stored["Zone14"]).StopsFilters.Single(), ((TransportComponent)stored["Zone14"]).RoutesFilters.Single().RouteId));
            Assert.Equal("fr-CA-SylvieNeural", ((TextToSpeechComponent)stored["Zone15"]).Voices.Single().Voice);
            Assert.Equal("127.0.0.1:5661", ((MotionDetectionComponent)stored["Zone16"]).Address);

            // The display's data holds each data component under its template component's name, with its settings.
            var data = await ActivatorUtilities.CreateInstance<DefinitionProvider>(sp, new PlayerInfo()).GetPlayerDataAsync(1, false, new IplayerFilePath());
            var keys = data.DataWrapper.ToDictionary(d => d.DataSourceKey, d => d.UniqueIdentifier);
            // The external data entry keeps the URL of its settings.
            Assert.Equal(fixture.ServerUrl + "/rates.json", data.DataWrapper.Single(d => d.DataSourceKey == "Zone13").URL);
            // The checks only cover the parts of the identifiers that carry each component's
            // settings: directory 4, stop S1 and route R1, the voice, and the sensor address.
            Assert.Equal("Directory_4_0_0_0_1_False_False_", keys["Zone12"]);
            Assert.Contains("_S1_False_0_0_0:R1:_", keys["Zone14"]);
            Assert.EndsWith("fr-CA_fr-CA-SylvieNeural__1.00_1.00", keys["Zone15"]);
            Assert.Equal("ExternalDevice_MotionDetectionData_MotionSensorPhidget_127.0.0.1:5661_", keys["Zone16"]);
        }

        [Fact]
        public async Task Directory_component_with_no_directory_picked_gives_data_the_player_can_add_compare_and_list()
        {
            // With no directory picked and null passed in, the data is expected to hold no
            // entities in use and the identifier _.
            var data = await new DirectoryComponent { Id = 1, TemplateComponentId = 12 }.GetDataAsync(null);
            // A schedule filter on tenants with no directory must still give data, with Tenants
            // left null.
            var filtered = (Calvora.EvtaVel.Data.Directory.DirectoryData)await new DirectoryComponent { Id = 2, TemplateComponentId = 12, FilterBasedOnSchedule = true,
                Schedule = new Calvora.EvtaVel.Data.Schedule.DirectorySchedule { Id = 3, SubjectTypes = { Calvora.EvtaVel.Data.Directory.DirectoryElementType.Tenant } } }.GetDataAsync(null);

            // As the player adds the data, compares it with the data it holds, and writes it out.
            Assert.Equal((0, "_"), (data.GetEntitiesInUse().Count, data.DataIdentifier));
            Assert.Null(filtered.Tenants);
        }

        [Fact]
        public async Task The_update_notifier_finds_the_stored_display_of_a_changed_template_link()
        {
            // Seeds the account, site and template that the player, its display and its link refer
            // to.
            await fixture.SeedAsync(new DalEntities.GroupAccount { Id = 3, Name = "Account" }, new DalEntities.Site { Id = 2, GroupAccountId = 3, Name = "Site" },
                new DalEntities.Template { Id = 5, Name = "Full screen", Guid = Guid.NewGuid(), Definition = "<Model></Model>" });
            using var scope = fixture.Container.CreateScope();
            var sp = scope.ServiceProvider;
            var player = new PlayerDefinition { Id = 1, SiteId = 2, Description = "Player", DisplayDevices = { new DisplayDefinition { Id = 1, PlayerId = 1, Name = "Left",
                EntityState = EntityState.Added, TemplateLinks = { new DisplayTemplateLink { Id = 1, DisplayId = 1, TemplateId = 5, EntityState = EntityState.Added } } } } };
            // The link is stored through the player save, under display 1.
            var saved = await sp.GetRequiredService<PlayersServices>().SavePlayerAsync(player);
            Assert.True(saved.Result != SaveResultTypes.Failed, saved.Exception?.ToString());

            // As the player's UpdatePackageCreator.AddTemplateLinkUpdate looks for the display of a saved link.
            var link = new DisplayTemplateLink { Id = 1, DisplayId = 1, TemplateId = 5 };
            // The crawler reads only what the local store holds, skips missing repositories and
            // leaves out disabled entities.
            var crawler = new EntitiesCrawler { AllowFetch = false, IgnoreMissingRepositories = true, AllowDisabled = false };
            // Asks the crawler for the DisplayDefinition closest to the link; the test expects
            // display 1, named Left.
            var display = await crawler.GetClosestAsync<DisplayDefinition>(link, sp.GetRequiredService<IRepositoryProvider>());
            Assert.NotNull(display);
            Assert.Equal((1L, "Left"), (display.Id, display.Name));
        }

        [Fact]
        public async Task Update_of_a_display_whose_link_holds_components_with_filters_saves_each_filter_once()
        {
            // A fixture of its own, with the real estate mapper added, shadows the class field,
            // and the using declaration disposes it at the end of the test.
            using var fixture = new BusinessLayerFixture(s => s.AddSingleton(Program.Tests.RealEstate.RealEstateServicesTests.CreateMapper()));
            await fixture.SeedAsync(new DalEntities.GroupAccount { Id = 3, Name = "Account" }, new DalEntities.Site { Id = 2, GroupAccountId = 3, Name = "Site" },
                new DalEntities.Template { Id = 5, Name = "Full screen", Guid = Guid.NewGuid() });
            // Template components 11 and 12 back the real estate and transport components.
            await fixture.SeedAsync(new DalEntities.TemplateComponent { Id = 11, Name = "Listings", TemplateId = 5 }, new DalEntities.TemplateComponent { Id = 12, Name = "Departures", TemplateId = 5 });
            using var scope = fixture.Container.CreateScope();
            var players = scope.ServiceProvider.GetRequiredService<PlayersServices>();
            // The player's first load: fetched, so Added, the filter with the server's id.
            var component = new RealEstateComponent { Id = 1, TemplateLinkId = 2, TemplateComponentId = 11, ShowAddress = true, EntityState = EntityState.Added,
                Filters = { new ImmoDataFilter { Id = 4, ObjectType = ImmoFilterObjectType.PROPERTY_ONSALE, FilterCondition = ImmoFilterCondition.IN, FilterValue = "true" } } };
            // This component carries id 1 like the real estate one, in another table, and holds
            // the stop filter S1.
            var transport = new TransportComponent { Id = 1, TemplateLinkId = 2, TemplateComponentId = 12, EntityState = EntityState.Added, StopsFilters = { "S1" } };
            var link = new DisplayTemplateLink { Id = 2, DisplayId = 2, TemplateId = 5, EntityState = EntityState.Added, Components = { component, transport } };
            var display = new DisplayDefinition { Id = 2, PlayerId = 1, Name = "Right", EntityState = EntityState.Added, TemplateLinks = { link } };
            // The first save inserts the player, the display, the link and both components with
            // their filters.
            var saved = await players.SavePlayerAsync(new PlayerDefinition { Id = 1, SiteId = 2, Description = "Player", DisplayDevices = { display } });
            Assert.True(saved.Result != SaveResultTypes.Failed, saved.Exception?.ToString());

            // The display's update: fetched again, so Modified; its link and component as the local store gives them, Unchanged.
            (display.Name, display.EntityState, link.EntityState, component.EntityState, transport.EntityState) = ("Right, renamed", EntityState.Modified, EntityState.Unchanged, EntityState.Unchanged, EntityState.Unchanged);
            // Only the display is Modified; with the link and components Unchanged, the save must
            // not add their filters a second time.
            saved = await players.SaveDisplayAsync(display);

            Assert.True(saved.Result != SaveResultTypes.Failed, saved.Exception?.ToString());
            // The rename reaches the stored display.
            Assert.Equal("Right, renamed", (await players.GetDisplayAsync(2)).Name);
            var read = new DisplayTemplateLink { Id = 2 };
            await new EntitiesCrawler { AllowFetch = false, IgnoreMissingRepositories = true }.LoadRelatedEntitiesAsync(read, scope.ServiceProvider.GetRequiredService<IRepositoryProvider>());
            // Assert.Single fails if the real estate filter was saved twice.
            Assert.Equal("true", Assert.Single(read.Components.OfType<RealEstateComponent>().Single().Filters).FilterValue);
            // The stop filter of the transport component must also be stored only once.
            Assert.Equal("S1", Assert.Single(read.Components.OfType<TransportComponent>().Single().StopsFilters));
        }
    }
}
