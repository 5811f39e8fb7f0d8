/*
 * Exercises the directory services against the fixture's database: storing a category and a tenant
 * linked to it, deleting a room tied to map points, and filtering a directory clip by category.
 * Each test sets up data either through DirectoryServices and PlaylistServices or as raw DAL rows
 * through SeedAsync. It then reads the results back through the services or through the IxraNix
 * context of a service scope. Saves are wrapped in Saved, brought in by the static using.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Calvora.EvtaVel.BusinessLayer.Directory;
using Calvora.EvtaVel.BusinessLayer.Playlists;
using Calvora.EvtaVel.Data.Directory;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Playlist.Clips;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using DalEntities = Calvora.DAL.Entities;
using EntityState = Calvora.Common.EntityState;
using static Program.Tests.BusinessLayer.UrgentMessagesParkingDirectoryTests;

namespace Program.Tests.BusinessLayer
{
    public class DirectoryCategoryTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own fixture and
        /// database, released in Dispose.
        /// </summary>
        private readonly BusinessLayerFixture fixture = new BusinessLayerFixture();

        public void Dispose() => fixture.Dispose();

        [Fact]
        public async Task A_category_and_a_tenant_in_it_are_stored_each_with_its_own_row_and_read_back_as_their_kind()
        {
            using var scope = fixture.Container.CreateScope();
            var sp = scope.ServiceProvider;
            var directories = sp.GetRequiredService<DirectoryServices>();
            var directory = new Calvora.EvtaVel.Data.Directory.Directory { Name = "Building" };
            // The entries below take directory.Id, so the directory is saved before them.
            await Saved(directories.SaveDirectoryAsync(directory));
            var category = new DirectoryCategory { DirectoryId = directory.Id, NameEn = "Health", NameFr = "Santé" };
            // The category is saved before the tenant because the tenant's DirectoryEntryCategory
            // link takes category.Id.
            await Saved(directories.SaveDirectoryEntryAsync(category));
            var tenant = new DirectoryTenant { DirectoryId = directory.Id, NameEn = "Acme Dental", NameFr = "Dentiste Acme",
                Categories = new() { new DirectoryEntryCategory { DirectoryCategoryId = category.Id } } };
            await Saved(directories.SaveDirectoryEntryAsync(tenant));

            var context = sp.GetRequiredService<DalEntities.IxraNix>();
            // Each kind has its own table: the categories hold exactly the category's id, and the
            // tenants hold exactly the tenant's id.
            Assert.Equal(new[] { category.Id }, await context.DirectoryCategories.Select(c => c.Id).ToListAsync());
            Assert.Equal(new[] { tenant.Id }, await context.DirectoryTenants.Select(t => t.Id).ToListAsync());
            // The asserts below expect the category at index 0, that is, the lower Id, as it was
            // saved first.
            var read = (await directories.GetDirectoryAsync(directory.Id)).Entries.OrderBy(e => e.Id).ToList();
            Assert.IsType<DirectoryCategory>(read[0]);
            // The tenant must come back as a DirectoryTenant whose single category link points at
            // the saved category.
            Assert.Equal(category.Id, Assert.IsType<DirectoryTenant>(read[1]).Categories.Single().DirectoryCategoryId);
        }

        [Fact]
        public async Task Deleting_a_room_linked_to_two_points_of_a_map_unlinks_it_and_keeps_the_points()
        {
            await fixture.SeedAsync(new DalEntities.Directory { Id = 4, Name = "Building" });
            // Entry 10 is a map and entry 11 a room; the DirectoryFloor and DirectoryRoom rows
            // seeded next reuse those ids.
            await fixture.SeedAsync(new DalEntities.DirectoryEntry { Id = 10, Type = (byte)DirectoryElementType.Map, DirectoryId = 4, NameEn = "Floor 1", NameFr = "Étage 1" },
                new DalEntities.DirectoryEntry { Id = 11, Type = (byte)DirectoryElementType.Room, DirectoryId = 4, NameEn = "Room 101", NameFr = "Salle 101" });
            await fixture.SeedAsync(new DalEntities.DirectoryFloor { Id = 10 }, new DalEntities.DirectoryRoom { Id = 11 },
                new DalEntities.DirectoryFloorPoint { Id = 1, DirectoryFloorId = 10 }, new DalEntities.DirectoryFloorPoint { Id = 2, DirectoryFloorId = 10 });
            // Two link rows tie room 11 to floor points 1 and 2, both on floor 10.
            await fixture.SeedAsync(new DalEntities.DirectoryRoomFloorPoint { Id = 1, DirectoryRoomId = 11, DirectoryFloorPointsId = 1 },
                new DalEntities.DirectoryRoomFloorPoint { Id = 2, DirectoryRoomId = 11, DirectoryFloorPointsId = 2 });
            using var scope = fixture.Container.CreateScope();

            var result = await scope.ServiceProvider.GetRequiredService<DirectoryServices>().DeleteDirectoryEntryAsync(11);

            Assert.Equal(Calvora.Common.DeleteResultTypes.Deleted, result.Result);
            // The check runs in a scope of its own, so the counts come from a different context
            // than the one that deleted.
            using var check = fixture.Container.CreateScope();
            var context = check.ServiceProvider.GetRequiredService<DalEntities.IxraNix>();
            // Both link rows are gone, while the two points of floor 10 remain.
            Assert.False(await context.DirectoryRoomFloorPoints.AnyAsync());
            Assert.Equal(2, await context.DirectoryFloorPoints.CountAsync());
        }

        [Fact]
        public async Task Directory_clip_filtered_by_a_category_stores_its_filter_and_its_data_lists_only_the_tenants_in_it()
        {
            // Template 5 is seeded as a raw row so that the clip's TemplateId has something to
            // refer to.
            await fixture.SeedAsync(new DalEntities.Template { Id = 5, Name = "Directory", Guid = Guid.NewGuid() });
            using var scope = fixture.Container.CreateScope();
            var sp = scope.ServiceProvider;
            var playlists = sp.GetRequiredService<PlaylistServices>();
            var playlist = new PlaylistDefinition { Name = "Lobby", EntityState = EntityState.Added };
            await Saved(playlists.SavePlaylistAsync(playlist));
            // As the player fetches it: the directory's entries come within it, and the clip's filters are marked Unchanged.
            var directory = new Calvora.EvtaVel.Data.Directory.Directory { Id = 4, Name = "Building", EntityState = EntityState.Added, Entries = new() {
                new DirectoryCategory { Id = 7, DirectoryId = 4, NameEn = "Health", NameFr = "Santé" },
                new DirectoryTenant { Id = 6, DirectoryId = 4, NameEn = "Acme Dental", NameFr = "Dentiste Acme",
                    Categories = new() { new DirectoryEntryCategory { Id = 1, DirectoryEntryId = 6, DirectoryCategoryId = 7 } } },
                new DirectoryTenant { Id = 8, DirectoryId = 4, NameEn = "Bolt Hardware", NameFr = "Quincaillerie Bolt" } } };
            // UseCategoryFilter is on and the single filter names category 7, which only tenant 6
            // is linked to; tenant 8 has no category.
            var clip = new DirectoryClip { Id = 9, PlaylistId = playlist.Id, TemplateId = 5, DirectoryId = 4, Directory = directory, UseCategoryFilter = true, EntityState = EntityState.Added,
                DirectoryCategoryFilters = new() { new DirectoryCategoryFilter { DirectoryClipId = 9, DirectoryCategoryId = 7, EntityState = EntityState.Unchanged } } };
            await Saved(playlists.SaveClipAsync(clip));

            // The clip is read back through the service, not from the object just saved.
            var read = (DirectoryClip)await playlists.GetClipAsync(9);
            // The filter names its clip, as the entities crawler loads it.
            Assert.Equal(9, read.DirectoryCategoryFilters.Single().DirectoryClipId);
            // The directory as stored, with its entries, is put on the read clip before its data
            // is built.
            read.Directory = await sp.GetRequiredService<DirectoryServices>().GetDirectoryAsync(4);
            // With the filter on category 7, the data holds one category, Health, and one tenant,
            // Acme Dental; Bolt Hardware is left out.
            var data = (DirectoryData)await read.GetDataAsync(null);
            Assert.Equal("Health", data.Categories.Single().Entry.NameEn);
            Assert.Equal("Acme Dental", data.Tenants.Single().Entry.NameEn);
        }
    }
}
