using System;
using System.Threading.Tasks;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.EvtaVel.BusinessLayer;
using Calvora.EvtaVel.BusinessLayer.Players;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Products.Player;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using DalEntities = Calvora.DAL.Entities;
using EntityState = Calvora.Common.EntityState;

namespace Program.Tests.BusinessLayer
{
    public class TemplateLinkDisplayTests : IDisposable
    {
        private readonly BusinessLayerFixture fixture = new BusinessLayerFixture();

        public void Dispose() => fixture.Dispose();

        [Fact]
        public async Task The_update_notifier_finds_the_stored_display_of_a_changed_template_link()
        {
            await fixture.SeedAsync(new DalEntities.GroupAccount { Id = 3, Name = "Account" }, new DalEntities.Site { Id = 2, GroupAccountId = 3, Name = "Site" },
                new DalEntities.Template { Id = 5, Name = "Full screen", Guid = Guid.NewGuid(), Definition = "<Model></Model>" });
            using var scope = fixture.Container.CreateScope();
            var sp = scope.ServiceProvider;
            var player = new PlayerDefinition { Id = 1, SiteId = 2, Description = "Player", DisplayDevices = { new DisplayDefinition { Id = 1, PlayerId = 1, Name = "Left",
                EntityState = EntityState.Added, TemplateLinks = { new DisplayTemplateLink { Id = 1, DisplayId = 1, TemplateId = 5, EntityState = EntityState.Added } } } } };
            var saved = await sp.GetRequiredService<PlayersServices>().SavePlayerAsync(player);
            Assert.True(saved.Result != SaveResultTypes.Failed, saved.Exception?.ToString());

            // As the player's UpdatePackageCreator.AddTemplateLinkUpdate looks for the display of a saved link.
            var link = new DisplayTemplateLink { Id = 1, DisplayId = 1, TemplateId = 5 };
            var crawler = new EntitiesCrawler { AllowFetch = false, IgnoreMissingRepositories = true, AllowDisabled = false };
            var display = await crawler.GetClosestAsync<DisplayDefinition>(link, sp.GetRequiredService<IRepositoryProvider>());
            Assert.NotNull(display);
            Assert.Equal((1L, "Left"), (display.Id, display.Name));
        }
    }
}
