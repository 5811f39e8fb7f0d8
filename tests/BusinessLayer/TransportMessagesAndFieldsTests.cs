/*
 * Integration tests that save entity graphs through business-layer services and read them back, to
 * check that nested children are stored along with their parents. The children covered are
 * select-field values, urgent-message fields, transport message targets and display group targets.
 * Each test builds objects in the entity states the fetch path leaves them in, usually the root
 * Added and its children Unchanged or Added. It saves through a service resolved from a new DI
 * scope, then reads back through the same service or another one. Saved awaits a SaveResult and
 * fails the test with the exception text when the result is Failed. The Gtfs test also loads the
 * clip's related rows from the local database and runs the Gtfs data provider against feed files
 * the fixture serves over HTTP.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.EvtaVel.BusinessLayer;
using Calvora.EvtaVel.BusinessLayer.Data;
using Calvora.EvtaVel.BusinessLayer.Data.Messages;
using Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs;
using Calvora.EvtaVel.BusinessLayer.Players;
using Calvora.EvtaVel.BusinessLayer.Templates;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Messages;
using Calvora.EvtaVel.Data.Transport;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Iclient.Core.Repositories;
using Calvora.EvtaVel.Iplayer.ModelDefinition;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Products.Player;
using Calvora.EvtaVel.Template;
using Microsoft.Extensions.DependencyInjection;
using Program.Tests.Extensions;
using Xunit;
using DalEntities = Calvora.DAL.Entities;
using EntityState = Calvora.Common.EntityState;
using TransportServices = Calvora.EvtaVel.BusinessLayer.Data.Transport.TransportServices;

namespace Program.Tests.BusinessLayer
{
    /// <summary>
    /// xUnit creates one instance of the class per test method, so each test gets its own fixture,
    /// and Dispose releases it when that test ends.
    /// </summary>
    public class TransportMessagesAndFieldsTests : IDisposable
    {
        private readonly BusinessLayerFixture fixture = new BusinessLayerFixture();

        public void Dispose() => fixture.Dispose();

        /// <summary>
        /// Any result other than Failed passes; the assertion message carries the exception text,
        /// or null when the result has no exception.
        /// </summary>
        private static async Task Saved(Task<SaveResult> save)
        {
            var result = await save;
            Assert.True(result.Result != SaveResultTypes.Failed, result.Exception?.ToString());
        }

        /// <summary>Template 5 with the select field 41 and its two values, as the player fetched it: the template Added, the rest Unchanged.</summary>
        private static TemplateDefinition FetchedTemplate()
        {
            // The Ids link the graph: the field's TemplateId 5 and each value's
            // DynamicFieldDefinitionId 41 match their parents. The tests below read by template 5
            // and refer to definition 41 through these numbers.
            var template = new TemplateDefinition { Id = 5, Name = "Full", Width = 1920, Height = 1080, Definition = "<Model><Playlist><Id>Zone</Id><Depth>1</Depth></Playlist></Model>",
                Fields = { new DynamicFieldDefinition { Id = 41, TemplateId = 5, Name = "Theme", FieldType = DynamicFieldType.SelectList,
                    Values = { new DynamicFieldDefinitionValues { Id = 1, DynamicFieldDefinitionId = 41, Value = "Light" }, new DynamicFieldDefinitionValues { Id = 2, DynamicFieldDefinitionId = 41, Value = "Dark" } } } } };
            // The order matters: the state is first set to Unchanged, then only the root is raised
            // to Added. With the two lines swapped, the template would end up Unchanged as well.
            TemplateRepository.SetEntityState(template, EntityState.Unchanged);
            template.EntityState = EntityState.Added;
            return template;
        }

        /// <summary>
        /// The values were saved as Unchanged children of an Added template, yet they must come
        /// back with the field.
        /// </summary>
        [Fact]
        public async Task Template_fetched_with_a_select_field_is_stored_with_its_values_and_lists_them_with_its_fields()
        {
            using var scope = fixture.Container.CreateScope();
            var templates = scope.ServiceProvider.GetRequiredService<TemplatesServices>();
            await Saved(templates.SaveTemplateAsync(FetchedTemplate()));

            // Single fails if the save stored no field for template 5, or more than one.
            var field = (await templates.GetDynamicFieldForTemplateAsync(5)).Single();
            // Ordering by Id makes the check independent of the order the store returns rows: Id 1
            // gives Light and Id 2 gives Dark.
            Assert.Equal(new[] { "Light", "Dark" }, field.Values.OrderBy(v => v.Id).Select(v => v.Value));
        }

        [Fact]
        public async Task Urgent_message_field_values_are_stored_with_their_extra_value_and_reach_the_display_definition()
        {
            // The player below has SiteId 2, and that site belongs to group account 3, so both
            // rows are seeded before the save.
            await fixture.SeedAsync(new DalEntities.GroupAccount { Id = 3, Name = "Account" }, new DalEntities.Site { Id = 2, GroupAccountId = 3, Name = "Site" });
            using var scope = fixture.Container.CreateScope();
            var sp = scope.ServiceProvider;
            await Saved(sp.GetRequiredService<TemplatesServices>().SaveTemplateAsync(FetchedTemplate()));
            // As the urgent messages repository hands them on: the message Added, its fields Unchanged.
            var message = new UrgentMessageConfig { Id = 11, Name = "Fire drill", TemplateId = 5, DisplayId = 1, Active = true,
                UrgentMessageField = { new UrgentMessageField { Id = 31, UrgentMessageId = 11, DefinitionId = 41, Value = "Dark", ExtraInputValue = "North exit" } } };
            // Same order as FetchedTemplate: the whole message is set Unchanged, then only the
            // message is set Added, so field 31 arrives Unchanged.
            UrgentMessageRepository.SetEntityState(message, EntityState.Unchanged);
            message.EntityState = EntityState.Added;
            // The message reaches the store only as a child of display 1 of player 1, so this
            // checks that SavePlayerAsync saves it together with its field, ExtraInputValue
            // included.
            await Saved(sp.GetRequiredService<PlayersServices>().SavePlayerAsync(new PlayerDefinition { Id = 1, SiteId = 2, Description = "Player",
                DisplayDevices = { new DisplayDefinition { Id = 1, PlayerId = 1, Name = "Left", EntityState = EntityState.Added, UrgentMessage = { message } } } }));

            // The message is read back through a separate service by display Id 1; each Single
            // asserts exactly one message and exactly one field.
            var stored = (await sp.GetRequiredService<UrgentMessageServices>().GetUrgentMessageForDisplayAsync(1)).Single().UrgentMessageField.Single();
            Assert.Equal(("Dark", "North exit"), (stored.Value, stored.ExtraInputValue));
            // DefinitionProvider is built from the scope's services plus a new PlayerInfo, and it
            // builds player 1's definition from the stored rows.
            var definition = await ActivatorUtilities.CreateInstance<DefinitionProvider>(sp, new PlayerInfo()).GetPlayerDefinitionAsync(1, new IplayerFilePath());
            var json = new StringWriter();
            definition.SerializeToJsonStream(json);
            // The field name from template 5 is paired with the stored value, giving Theme with
            // Dark. The closing brackets in the expected text mean the Config array holds just
            // that one pair.
            Assert.Contains("\"Config\":{\"Config\":[[\"Theme\",\"Dark\"]]", json.ToString());
        }

        [Fact]
        public async Task Gtfs_provider_stored_with_its_message_collections_gives_the_transport_clip_the_message_on_its_route()
        {
            // The provider's DataGroupId 4 needs this data group, and the group needs account 3.
            await fixture.SeedAsync(new DalEntities.GroupAccount { Id = 3, Name = "Account" }, new DalEntities.DataGroup { Id = 4, GroupAccountId = 3, Name = "Providers", GroupType = "OTHER" });
            // Each feed file is placed in fixture.Served under its own file name, so the two
            // configuration URLs below, built on fixture.ServerUrl, return these bytes.
            var feeds = Path.Combine(AppContext.BaseDirectory, "data", "feeds", "gtfs");
            foreach (var file in new[] { "gtfs.zip", "trips.pb" })
                fixture.Served["/" + file] = ("application/octet-stream", File.ReadAllBytes(Path.Combine(feeds, file)));
            // As the entities crawler leaves them at the first start: what it fetched is Added, the rows
            // that came inside a message or a group are as the API sent them.
            var message = new TransportMessageItem { Id = 8, TransportMessageCollectionId = 5, Active = true, EntityState = EntityState.Added,
                Content = { new TransportMessageItemContent { Id = 1, TransportMessageItemId = 8, LanguageCode = "en", Title = "Detour" } },
                Targets = { new TransportMessageItemTarget { Id = 1, TransportMessageItemId = 8, Type = TransportMessageItemTargetType.Route, Value = "R1" } },
                Dates = { new TransportMessageItemDate { Id = 1, TransportMessageItemId = 8, StartDate = DateTime.Today.AddDays(-1), EndDate = DateTime.Today.AddDays(2) } } };
            // This group targets stop S1, the same stop the clip filters on below.
            var groups = new TransportMessageDisplayGroupCollection { Id = 6, Name = "Downtown", EntityState = EntityState.Added,
                Groups = { new TransportMessageDisplayGroup { Id = 7, TransportMessageDisplayGroupCollectionId = 6, Name = "Central", EntityState = EntityState.Added,
                    Targets = { new TransportMessageDisplayGroupTarget { Id = 1, TransportMessageDisplayGroupId = 7, Type = TransportMessageItemTargetType.Stop, Value = "S1" } } } } };
            // The two configuration values point at the served zip and pb files. The join rows
            // link provider 21 to message collection 5 and to display group collection 6.
            var provider = new DataProviderConfiguration { Id = 21, DataGroupId = 4, Name = "Gtfs", Guid = Guid.NewGuid(), EntityState = EntityState.Added,
                ConfigurationValues = { new DataProviderConfigurationValue { Id = 31, DataProviderId = 21, Key = "UrlToZipFile", Value = fixture.ServerUrl + "/gtfs.zip", EntityState = EntityState.Added },
                                        new DataProviderConfigurationValue { Id = 32, DataProviderId = 21, Key = "UrlToPbFile", Value = fixture.ServerUrl + "/trips.pb", EntityState = EntityState.Added } },
                TransportMessageCollections = { new DataProviderConfigurationTransportMessageCollection { DataProviderId = 21, TransportMessageCollectionId = 5, EntityState = EntityState.Added,
                    TransportMessageCollection = new TransportMessageCollection { Id = 5, Name = "Notices", EntityState = EntityState.Added, Messages = { message } } } },
                TransportMessageDisplayGroupCollections = { new DataProviderConfigurationTransportMessageDisplayGroupCollection { DataProviderId = 21, TransportMessageDisplayGroupCollectionId = 6,
                    EntityState = EntityState.Added, TransportMessageDisplayGroupCollection = groups } } };
            // The save runs in its own scope, which is disposed before the clip is loaded through
            // a separate session.
            using (var save = fixture.Container.CreateScope())
                await Saved(save.ServiceProvider.GetRequiredService<DataProvidersServices>().SaveDataProviderConfigurationAsync(provider));

            // The display's clip is read back from the local database as its definition is built.
            var clip = new TransportClip { DataProviderId = 21, StopsFilters = { "S1" }, MinutesBeforeNextTrips = 180, NextTripsCount = 5, RetrieveMessages = true };
            // The session supplies both the repository provider for the crawler and the service
            // argument for the data provider.
            using var session = fixture.StartSession();
            // AllowFetch is false, so the provider and its collections must come from what the
            // save above stored locally.
            await new EntitiesCrawler { AllowFetch = false, IgnoreMissingRepositories = true }.LoadRelatedEntitiesAsync(clip, session.GetService<IRepositoryProvider>());
            // This confirms that the group's stop target survived both the save and the load
            // before the Gtfs provider runs.
            Assert.Equal(new[] { "S1" }, clip.DataProvider.TransportMessageDisplayGroupCollections.Single().TransportMessageDisplayGroupCollection.Groups.Single().Targets.Select(t => t.Value));
            var log = new ExtensionsLog();
            // The HttpClient fetches the served feeds, and the cache and the provider share one
            // log.
            var gtfs = new GtfsDataProvider(new HttpClient(), GtfsTests.NewCache(log), log);
            gtfs.SetConfiguration(clip.DataProvider);

            // The cast fails the test if the provider returns a type other than GtfsTransportData.
            var data = (GtfsTransportData)await gtfs.GetDataForClipAsync(clip, session);
            var sent = data.Messages.Single();
            // The message's route target R1 comes back as its only affected route, and the title
            // Detour comes from its content row.
            Assert.Equal(("Detour", "R1"), (sent.Content.Single().Title, sent.AffectedRoutesList.Single().RouteId));
        }

        [Fact]
        public async Task Transport_message_saved_again_with_its_target_edited_stores_the_edited_target()
        {
            await fixture.SeedAsync(new DalEntities.GroupAccount { Id = 3, Name = "Account" }, new DalEntities.DataGroup { Id = 4, GroupAccountId = 3, Name = "Providers", GroupType = "OTHER" });
            // A local function, so both saves build the same graph: message 8 with target Id 1,
            // differing only in the route. No EntityState is set on it here.
            TransportMessageItem Message(string route) => new TransportMessageItem { Id = 8, TransportMessageCollectionId = 5, Active = true,
                Targets = { new TransportMessageItemTarget { Id = 1, TransportMessageItemId = 8, Type = TransportMessageItemTargetType.Route, Value = route } } };
            // The first save adds collection 5, holding the message on route R1. The second save,
            // in a new scope, sends message 8 alone with the same target Id now on R2.
            using (var save = fixture.Container.CreateScope())
                await Saved(save.ServiceProvider.GetRequiredService<TransportServices>().SaveMessageCollectionAsync(new TransportMessageCollection { Id = 5, DataGroupId = 4, AccountGroupId = 3, Name = "Notices", EntityState = EntityState.Added, Messages = { Message("R1") } }));
            // As a message fetched, edited and sent back: the target keeps its Id, its route changed.
            using (var save = fixture.Container.CreateScope())
                await Saved(save.ServiceProvider.GetRequiredService<TransportServices>().SaveMessageAsync(Message("R2")));

            // The message is read in a third scope. Assert.Single also fails if the second save
            // added a target next to the old one instead of updating it.
            using var scope = fixture.Container.CreateScope();
            Assert.Equal("R2", Assert.Single((await scope.ServiceProvider.GetRequiredService<TransportServices>().GetMessageAsync(8)).Targets).Value);
        }

        [Fact]
        public async Task Display_group_saved_again_with_its_target_edited_stores_the_edited_target()
        {
            await fixture.SeedAsync(new DalEntities.GroupAccount { Id = 3, Name = "Account" }, new DalEntities.DataGroup { Id = 4, GroupAccountId = 3, Name = "Providers", GroupType = "OTHER" });
            // The same pattern as the message test: group 7 with target Id 1, differing only in
            // the stop, and with no EntityState set.
            TransportMessageDisplayGroup Group(string stop) => new TransportMessageDisplayGroup { Id = 7, TransportMessageDisplayGroupCollectionId = 6, Name = "Central",
                Targets = { new TransportMessageDisplayGroupTarget { Id = 1, TransportMessageDisplayGroupId = 7, Type = TransportMessageItemTargetType.Stop, Value = stop } } };
            // The first save adds collection 6, holding group 7 on stop S1. The next scope sends
            // group 7 by itself with target 1 now on S2.
            using (var save = fixture.Container.CreateScope())
                await Saved(save.ServiceProvider.GetRequiredService<TransportServices>().SaveMessageDisplayGroupCollectionAsync(new TransportMessageDisplayGroupCollection { Id = 6, DataGroupId = 4, Name = "Downtown", EntityState = EntityState.Added, Groups = { Group("S1") } }));
            using (var save = fixture.Container.CreateScope())
                await Saved(save.ServiceProvider.GetRequiredService<TransportServices>().SaveDisplayGroupAsync(Group("S2")));

            // Assert.Single catches a duplicated target, and the one target left must hold S2.
            using var scope = fixture.Container.CreateScope();
            Assert.Equal("S2", Assert.Single((await scope.ServiceProvider.GetRequiredService<TransportServices>().GetDisplayGroupAsync(7)).Targets).Value);
        }
    }
}
