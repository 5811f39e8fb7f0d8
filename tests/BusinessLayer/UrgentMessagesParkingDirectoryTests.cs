/*
 * Integration tests that save urgent messages, parking clips and directory clips through
 * business-layer services on a fresh fixture. They check what is stored and what data the clips
 * produce. Each test seeds the rows its save refers to, saves a playlist first when a clip needs
 * its Id, and then saves the fetched graph with the fetched entities marked Added. The parking
 * tests seed a ParkingEntry after saving the clip and read its numbers through
 * DefaultParkingDataProvider. The directory test builds its data through the clip's own
 * GetDataAsync.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.Data.Messages;
using Calvora.EvtaVel.BusinessLayer.Data.Parkings;
using Calvora.EvtaVel.BusinessLayer.Directory;
using Calvora.EvtaVel.BusinessLayer.Players;
using Calvora.EvtaVel.BusinessLayer.Playlists;
using Calvora.EvtaVel.Data.Directory;
using Calvora.EvtaVel.Data.Messages;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Products.Player;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using DalEntities = Calvora.DAL.Entities;
using EntityState = Calvora.Common.EntityState;

namespace Program.Tests.BusinessLayer
{
    /// <summary>
    /// Each test instance gets its own fixture, which is disposed after that test.
    /// </summary>
    public class UrgentMessagesParkingDirectoryTests : IDisposable
    {
        private readonly BusinessLayerFixture fixture = new BusinessLayerFixture();

        public void Dispose() => fixture.Dispose();

        /// <summary>
        /// Internal, so other classes in the test assembly can use the same check: a Failed result
        /// fails the test and shows the exception text.
        /// </summary>
        internal static async Task Saved(Task<SaveResult> save)
        {
            var result = await save;
            Assert.True(result.Result != SaveResultTypes.Failed, result.Exception?.ToString());
        }

        [Fact]
        public async Task Urgent_messages_fetched_with_a_display_are_stored_with_the_player()
        {
            // Account 3, site 2 and template 5 are seeded so that the player's SiteId and each
            // message's TemplateId point at stored rows.
            await fixture.SeedAsync(new DalEntities.GroupAccount { Id = 3, Name = "Account" }, new DalEntities.Site { Id = 2, GroupAccountId = 3, Name = "Site" },
                new DalEntities.Template { Id = 5, Name = "Message", Guid = Guid.NewGuid() });
            using var scope = fixture.Container.CreateScope();
            // As the entities crawler hands them on at the player's first start: fetched, so marked Added.
            var player = new PlayerDefinition { Id = 1, SiteId = 2, Description = "Player", DisplayDevices = new() { new DisplayDefinition { Id = 1, PlayerId = 1, Name = "Left", EntityState = EntityState.Added,
                UrgentMessage = new() { new UrgentMessageConfig { Id = 11, Name = "Fire drill", TemplateId = 5, DisplayId = 1, Active = true, EntityState = EntityState.Added },
                                        new UrgentMessageConfig { Id = 12, Name = "Closed", TemplateId = 5, DisplayId = 1, EntityState = EntityState.Added } } } } };
            // The messages are saved only through the player's display, not through their own
            // service.
            await Saved(scope.ServiceProvider.GetRequiredService<PlayersServices>().SavePlayerAsync(player));

            // Ordering by Id puts message 11 first. It keeps Active true, while message 12 never
            // had Active set, so it reads back with the bool default, false.
            var stored = (await scope.ServiceProvider.GetRequiredService<UrgentMessageServices>().GetUrgentMessageForDisplayAsync(1)).OrderBy(m => m.Id).ToList();
            Assert.Equal(new[] { ("Fire drill", true), ("Closed", false) }, stored.Select(m => (m.Name, m.Active)));
        }

        [Fact]
        public async Task Parking_clip_stores_its_parking_and_its_data_comes_from_the_parking_entry()
        {
            // Only the template is seeded; parking 9 arrives inside the clip.
            await fixture.SeedAsync(new DalEntities.Template { Id = 5, Name = "Parking", Guid = Guid.NewGuid() });
            using var scope = fixture.Container.CreateScope();
            var sp = scope.ServiceProvider;
            var playlists = sp.GetRequiredService<PlaylistServices>();
            var playlist = new PlaylistDefinition { Name = "Lobby", EntityState = EntityState.Added };
            // The playlist is saved first because the clip below takes its PlaylistId from
            // playlist.Id after this save.
            await Saved(playlists.SavePlaylistAsync(playlist));
            // The link carries the parking the player fetched with it, not yet stored locally.
            var clip = new ParkingClip { PlaylistId = playlist.Id, TemplateId = 5, ParkingClipParkings = new() { new ParkingClipParking { ParkingId = 9,
                Parking = new Calvora.EvtaVel.Data.Parkings.Parking { Id = 9, Name = "North", Address = "1 Main street" } } } };
            await Saved(playlists.SaveClipAsync(clip));
            // The entry is seeded after the clip save, so parking 9 exists by then. Its totals are
            // the numbers the provider must report.
            await fixture.SeedAsync(new DalEntities.ParkingEntry { ParkingId = 9, TotalPlaces = 120, AvailablePlaces = 30, Timestamp = DateTime.Now, CreationDate = DateTimeOffset.Now });

            var read = (ParkingClip)await playlists.GetClipAsync(clip.Id);
            // The link names its clip, as the entities crawler loads it.
            Assert.Equal(clip.Id, read.ParkingClipParkings.Single().ParkingClipId);
            // The provider is built from the scope's services, and it reads the entry for parking
            // 9. With 30 places available of 120, 30 / 120 gives 25 percent, checked as the
            // decimal 25m.
            var data = await ActivatorUtilities.CreateInstance<DefaultParkingDataProvider>(sp).GetDataForClipAsync(read, sp);
            Assert.Equal(("North", 120, 30, 25m), (data.Name, data.TotalPlaces, data.AvailablePlaces, data.PercentageAvailable));
        }

        [Fact]
        public async Task Parking_clip_saved_again_stores_the_edits_of_its_stored_parking()
        {
            await fixture.SeedAsync(new DalEntities.Template { Id = 5, Name = "Parking", Guid = Guid.NewGuid() });
            using var scope = fixture.Container.CreateScope();
            var playlists = scope.ServiceProvider.GetRequiredService<PlaylistServices>();
            var playlist = new PlaylistDefinition { Name = "Lobby", EntityState = EntityState.Added };
            await Saved(playlists.SavePlaylistAsync(playlist));
            // The link keeps Id 21 and ParkingId 9 across both saves of the same clip object.
            var clip = new ParkingClip { PlaylistId = playlist.Id, TemplateId = 5, ParkingClipParkings = new() { new ParkingClipParking { Id = 21, ParkingId = 9,
                Parking = new Calvora.EvtaVel.Data.Parkings.Parking { Id = 9, Name = "North", Address = "1 Main street" } } } };
            await Saved(playlists.SaveClipAsync(clip));

            // The next update brings the same clip with its parking renamed, fetched so marked Added.
            clip.ParkingClipParkings.Single().Parking = new Calvora.EvtaVel.Data.Parkings.Parking { Id = 9, Name = "South", Address = "2 Main street", EntityState = EntityState.Added };
            // The second save sends a new Parking object with the same Id 9, marked Added although
            // the row is already stored. The stored row must take the new name and address.
            await Saved(playlists.SaveClipAsync(clip));

            var stored = await scope.ServiceProvider.GetRequiredService<ParkingsServices>().GetParkingByIdAsync(9, false);
            Assert.Equal(("South", "2 Main street"), (stored.Name, stored.Address));
        }

        [Fact]
        public async Task Directory_clip_stores_its_directory_and_its_data_lists_the_directory_entries()
        {
            await fixture.SeedAsync(new DalEntities.Template { Id = 5, Name = "Directory", Guid = Guid.NewGuid() });
            using var scope = fixture.Container.CreateScope();
            var sp = scope.ServiceProvider;
            var playlists = sp.GetRequiredService<PlaylistServices>();
            var playlist = new PlaylistDefinition { Name = "Lobby", EntityState = EntityState.Added };
            await Saved(playlists.SavePlaylistAsync(playlist));
            // The clip carries the directory and its entries as the player fetched them, marked Added.
            var directory = new Calvora.EvtaVel.Data.Directory.Directory { Id = 4, Name = "Building", EntityState = EntityState.Added,
                Entries = new() { new DirectoryTenant { Id = 6, DirectoryId = 4, NameEn = "Acme Dental", NameFr = "Dentiste Acme", EntityState = EntityState.Added } } };
            // DirectoryId 4 and the attached Directory object name the same directory, and the
            // entry's DirectoryId is also 4.
            var clip = new DirectoryClip { PlaylistId = playlist.Id, TemplateId = 5, DirectoryId = 4, Directory = directory };
            await Saved(playlists.SaveClipAsync(clip));

            // The directory is read through DirectoryServices and assigned to the read clip before
            // its data is built, so the entries come from the store.
            var read = (DirectoryClip)await playlists.GetClipAsync(clip.Id);
            read.Directory = await sp.GetRequiredService<DirectoryServices>().GetDirectoryAsync(4);
            // GetDataAsync is passed null, and the data it returns comes from the assigned
            // directory's entries.
            var data = (DirectoryData)await read.GetDataAsync(null);
            Assert.Equal("Acme Dental", data.Tenants.Single().Entry.NameEn);
            // The player keeps a clip's data only under the key the clip names.
            Assert.Equal(data.UniqueIdentifier, read.DataUniqueIdentifiers.Values.Single());
        }
    }
}
