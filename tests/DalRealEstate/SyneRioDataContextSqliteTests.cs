/*
 * Runs one end-to-end check of SyneRioDataContextSqlite. It migrates a new temp SQLite file and
 * saves an Inscriptions row with one child in each of its Photos, Remarques and ListingMedia
 * collections. It then reloads the listing in a fresh context. The finally block clears the
 * connection pools before deleting the file, so cleanup runs even when an assertion fails.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Calvora.DAL.RealEstate.Entities;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace Program.Tests.DalRealEstate
{
    public class SyneRioDataContextSqliteTests
    {
        [Fact]
        public async Task Migrate_CreatesLocalDatabaseThatStoresAndReadsAListing()
        {
            var path = Path.Combine(Path.GetTempPath(), "realestate-" + Guid.NewGuid().ToString("N") + ".db");
            try
            {
                using (var context = new SyneRioDataContextSqlite("Data Source=" + path))
                {
                    await context.Database.MigrateAsync();
                    var listing = new Inscriptions { NoInscription = "A100" };
                    // The children are added only through the parent's collections, so EF inserts
                    // them in the same SaveChanges as the parent and sets their keys to the parent
                    // from the relationship.
                    listing.Photos.Add(new Photos { Seq = 1, Id = 5, NomFichierPhoto = "front.jpg" });
                    listing.Remarques.Add(new Remarques { NoRemarque = 1, CodeLangue = "F", OrdreAffichage = 1, Texte = "Belle maison" });
                    listing.ListingMedia.Add(new ListingMedia { Seq = 1, Id = 9, Url = "http://127.0.0.1/tour", DateCreate = DateTime.Now, DateUpdate = DateTime.Now });
                    context.Inscriptions.Add(listing);
                    await context.SaveChangesAsync();
                }

                using (var context = new SyneRioDataContextSqlite("Data Source=" + path))
                {
                    // The collections load here only because each is named in an Include, and
                    // SingleAsync also checks that exactly one listing was stored.
                    var listing = await context.Inscriptions.Include(i => i.Photos).Include(i => i.Remarques).Include(i => i.ListingMedia).SingleAsync();
                    Assert.Equal("front.jpg", listing.Photos.Single().NomFichierPhoto);
                    Assert.Equal("Belle maison", listing.Remarques.Single().Texte);
                    Assert.Equal("http://127.0.0.1/tour", listing.ListingMedia.Single().Url);
                }
            }
            finally
            {
                // This connection string leaves Microsoft.Data.Sqlite pooling on, so a pooled
                // connection can still hold the file open. Clearing the pools closes it before
                // File.Delete runs.
                SqliteConnection.ClearAllPools();
                File.Delete(path);
            }
        }
    }
}
