/*
 * Seeds a fresh SQLite file with one firm group and checks what the real-estate services read back
 * from it. SeedFirmGroupAsync migrates the schema, then adds a provider, firm, office, member,
 * listing with one photo, and group 10 tied to the firm, all linked by code strings. The first
 * test links player 5 to the group and reads the group and its firm, office, member and listing
 * data. The second test adds a presence row dated before a cutoff and expects no members back.
 * Each test uses its own file and deletes it in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Calvora.DAL.RealEstate.Entities;
using Calvora.EvtaVel.BusinessLayer;
using Calvora.EvtaVel.BusinessLayer.RealEstate;
using Calvora.EvtaVel.BusinessLayer.RealEstate.Listings;
using Calvora.EvtaVel.BusinessLayer.RealEstate.Members;
using Calvora.EvtaVel.Data.RealEstate;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace Program.Tests.RealEstate
{
    public class RealEstateServicesTests
    {
        /// <summary>
        /// A migrated local store with one firm group: its firm, office, member and listing (with a photo).
        /// </summary>
        internal static async Task SeedFirmGroupAsync(string connectionString)
        {
            using var context = new SyneRioDataContextSqlite(connectionString);
            // The file starts empty, so the tables must be created before anything is added and
            // saved.
            await context.Database.MigrateAsync();
            context.Dataproviders.Add(new Dataproviders { Id = 1, Name = "Board", MainProvider = "LonewolfAPI", Active = 1 });
            context.Firmes.Add(new Firmes { Code = "B_F1", NomLegal = "Maison Realty", ProviderId = 1 });
            // FirmeCode matches the firm's Code, and the member's BurCode and the listing's
            // BureauInscripteur1 match this office's Code, which is how the rows chain together.
            context.Bureaux.Add(new Bureaux { Code = "B_F1_O1", FirmeCode = "B_F1", NomLegal = "Downtown", Actif = 1, ProviderId = 1 });
            context.Membres.Add(new Membres { Code = "M1", BurCode = "B_F1_O1", Nom = "Tremblay", Prenom = "Anne", TypeCertificat = "CI", Actif = 1, ProviderId = 1 });
            var listing = new Inscriptions { NoInscription = "L1", BureauInscripteur1 = "B_F1_O1", AgentInscripteur1 = "M1", SubFolder = "12", ProviderId = 1 };
            listing.Photos.Add(new Photos { Id = 1, Seq = 1, NomFichierPhoto = "front.jpg", SubFolder = "12" });
            context.Inscriptions.Add(listing);
            // The group type is stored as the int of ByFirme, and the first test expects the
            // read-back group to be a GroupByFirm.
            context.Groupes.Add(new Groupes { Id = 10, Name = "Maison", Type = (int)RealEstateGroupType.ByFirme, ProviderId = 1 });
            // This row is the only link from group 10 to firm B_F1.
            context.GroupesFirmes.Add(new GroupesFirmes { GroupeId = 10, FirmeId = "B_F1" });
            await context.SaveChangesAsync();
        }

        /// <summary>
        /// AddMaps scans both assemblies for AutoMapper profiles, so the mapper gets whatever maps
        /// those assemblies declare.
        /// </summary>
        internal static IMapper CreateMapper() =>
            new MapperConfiguration(cfg => cfg.AddMaps(typeof(EvvavioBaseServices).Assembly, typeof(RealEstateServices).Assembly)).CreateMapper();

        [Fact]
        public async Task Group_of_a_player_brings_its_firm_offices_members_and_listings()
        {
            // A GUID in the "N" format, 32 hex digits without hyphens, gives each test its own
            // database file.
            var path = Path.Combine(Path.GetTempPath(), "realestate-" + Guid.NewGuid().ToString("N") + ".db");
            var connectionString = "Data Source=" + path;
            try
            {
                await SeedFirmGroupAsync(connectionString);
                using var context = new SyneRioDataContextSqlite(connectionString);
                var mapper = CreateMapper();
                // The trailing slash matters: the expected picture URL is this value followed
                // directly by "12/sia/front.jpg".
                var settings = new RealEstateSettings { BaseFilesPath = "http://127.0.0.1/files/" };
                var cache = new CacheProvider(context);
                var services = new RealEstateServices(context, null, null,
                    new MembersServices(context, cache, mapper, settings),
                    new ListingsServices(context, cache, mapper, settings), mapper, cache, settings);

                // The seed links no player to any group, so this call is what lets the next lookup
                // find group 10.
                await services.AssociatePlayerWithGroupAsync(5, 10);
                var group = await services.GetGroupForPlayerAsync(5);
                var data = await services.GetGroupDataByGroupesId(group.Id, updatedOnly: false);

                // Assert.IsType both checks the exact runtime type and casts, so FirmCodes can be
                // read from the result.
                Assert.Equal(new[] { "B_F1" }, Assert.IsType<GroupByFirm>(group).FirmCodes);
                Assert.Equal("B_F1", data.Firms.Single().Code);
                Assert.Equal("B_F1_O1", data.Offices.Single().Code);
                Assert.Equal("M1", data.Members.Single().Code);
                var listing = data.Listings.Single();
                Assert.Equal(("L1", "front.jpg"), (listing.NoInscription, listing.PicturePath));
                Assert.Equal("http://127.0.0.1/files/12/sia/front.jpg", listing.Pictures.Single().Url);
            }
            finally
            {
                // Pooled SQLite connections keep the file open after the context is disposed, so
                // they are closed before the file is deleted.
                SqliteConnection.ClearAllPools();
                File.Delete(path);
            }
        }

        [Fact]
        public async Task Attendance_since_a_cutoff_leaves_out_a_member_whose_status_has_not_changed_since()
        {
            var path = Path.Combine(Path.GetTempPath(), "realestate-" + Guid.NewGuid().ToString("N") + ".db");
            var connectionString = "Data Source=" + path;
            try
            {
                await SeedFirmGroupAsync(connectionString);
                using var context = new SyneRioDataContextSqlite(connectionString);
                (await context.Membres.SingleAsync()).AlwaysShow = 1;
                // The status change is dated 1 January 2024 at 09:00, earlier than the 1 June 2024
                // cutoff passed below.
                context.MembrePresence.Add(new MembrePresence { MembreCode = "M1", Pstatus = (int)Calvora.RealEstate.Members.MEMBER_STATUS.OFFICE, ChangedDate = new DateTime(2024, 1, 1, 9, 0, 0) });
                await context.SaveChangesAsync();
                var services = new MembersServices(context, new CacheProvider(context), CreateMapper());

                // The only presence change, in January, comes before this UTC cutoff, so the
                // member is expected to be left out.
                var data = await services.GetRealEstateAttendanceDataForGroup(10, since: new DateTimeOffset(2024, 6, 1, 0, 0, 0, TimeSpan.Zero));

                Assert.Empty(data.Members);
            }
            finally
            {
                SqliteConnection.ClearAllPools();
                File.Delete(path);
            }
        }
    }
}
