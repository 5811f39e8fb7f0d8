using System;
using System.Linq;
using System.Threading.Tasks;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.EvtaVel.BusinessLayer.Players;
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Data.RealEstate;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Products.Player;
using Calvora.EvtaVel.Transport;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using DalEntities = Calvora.DAL.Entities;
using EntityState = Calvora.Common.EntityState;

namespace Program.Tests.BusinessLayer
{
    public class RealEstateComponentUpdateTests
    {
        [Fact]
        public async Task Update_of_a_display_whose_link_holds_components_with_filters_saves_each_filter_once()
        {
            using var fixture = new BusinessLayerFixture(s => s.AddSingleton(Program.Tests.RealEstate.RealEstateServicesTests.CreateMapper()));
            await fixture.SeedAsync(new DalEntities.GroupAccount { Id = 3, Name = "Account" }, new DalEntities.Site { Id = 2, GroupAccountId = 3, Name = "Site" },
                new DalEntities.Template { Id = 5, Name = "Full screen", Guid = Guid.NewGuid() });
            await fixture.SeedAsync(new DalEntities.TemplateComponent { Id = 11, Name = "Listings", TemplateId = 5 }, new DalEntities.TemplateComponent { Id = 12, Name = "Departures", TemplateId = 5 });
            using var scope = fixture.Container.CreateScope();
            var players = scope.ServiceProvider.GetRequiredService<PlayersServices>();
            // The player's first load: fetched, so Added, the filter with the server's id.
            var component = new RealEstateComponent { Id = 1, TemplateLinkId = 2, TemplateComponentId = 11, ShowAddress = true, EntityState = EntityState.Added,
                Filters = { new ImmoDataFilter { Id = 4, ObjectType = ImmoFilterObjectType.PROPERTY_ONSALE, FilterCondition = ImmoFilterCondition.IN, FilterValue = "true" } } };
            var transport = new TransportComponent { Id = 1, TemplateLinkId = 2, TemplateComponentId = 12, EntityState = EntityState.Added, StopsFilters = { "S1" } };
            var link = new DisplayTemplateLink { Id = 2, DisplayId = 2, TemplateId = 5, EntityState = EntityState.Added, Components = { component, transport } };
            var display = new DisplayDefinition { Id = 2, PlayerId = 1, Name = "Right", EntityState = EntityState.Added, TemplateLinks = { link } };
            var saved = await players.SavePlayerAsync(new PlayerDefinition { Id = 1, SiteId = 2, Description = "Player", DisplayDevices = { display } });
            Assert.True(saved.Result != SaveResultTypes.Failed, saved.Exception?.ToString());

            // The display's update: fetched again, so Modified; its link and component as the local store gives them, Unchanged.
            (display.Name, display.EntityState, link.EntityState, component.EntityState, transport.EntityState) = ("Right, renamed", EntityState.Modified, EntityState.Unchanged, EntityState.Unchanged, EntityState.Unchanged);
            saved = await players.SaveDisplayAsync(display);

            Assert.True(saved.Result != SaveResultTypes.Failed, saved.Exception?.ToString());
            Assert.Equal("Right, renamed", (await players.GetDisplayAsync(2)).Name);
            var read = new DisplayTemplateLink { Id = 2 };
            await new EntitiesCrawler { AllowFetch = false, IgnoreMissingRepositories = true }.LoadRelatedEntitiesAsync(read, scope.ServiceProvider.GetRequiredService<IRepositoryProvider>());
            Assert.Equal("true", Assert.Single(read.Components.OfType<RealEstateComponent>().Single().Filters).FilterValue);
            Assert.Equal("S1", Assert.Single(read.Components.OfType<TransportComponent>().Single().StopsFilters));
        }
    }
}
