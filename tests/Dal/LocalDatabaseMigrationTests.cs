/*
 * Checks that migrating an empty SQLite file through IxraNixSqlite creates every table the EF
 * model maps, and that a row saved by one context can be read back by a second one. Each test
 * instance builds its own temp file name from a new Guid. xUnit creates a new instance for each
 * test, so the two tests never share a database, and Dispose removes the file afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Calvora.DAL.Entities;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace Program.Tests.Dal
{
    public class LocalDatabaseMigrationTests : IDisposable
    {
        private readonly string _file = Path.Combine(Path.GetTempPath(), "dal-" + Guid.NewGuid().ToString("N") + ".db");

        /// <summary>
        /// With Pooling=False, disposing the context really closes the connection, so no pooled
        /// handle keeps the file open when Dispose deletes it.
        /// </summary>
        private string ConnectionString => "Data Source=" + _file + ";Pooling=False";

        [Fact]
        public async Task MigratingAnEmptyFileCreatesEveryMappedTable()
        {
            using var context = new IxraNixSqlite(ConnectionString);
            await context.Database.MigrateAsync();

            var connection = context.Database.GetDbConnection();
            await connection.OpenAsync();
            using var command = connection.CreateCommand();
            command.CommandText = "SELECT name FROM sqlite_master WHERE type = 'table'";
            // Table names are matched without regard to case.
            var created = new System.Collections.Generic.HashSet<string>(StringComparer.OrdinalIgnoreCase);
            using (var reader = await command.ExecuteReaderAsync())
                while (await reader.ReadAsync())
                    created.Add(reader.GetString(0));

            // GetTableName is null for entity types not mapped to a table, and Distinct folds
            // entity types that share one table into a single entry.
            var mapped = context.Model.GetEntityTypes().Select(e => e.GetTableName()).Where(t => t != null).Distinct().ToList();
            // The expected count is fixed, so adding or removing a mapped table makes this fail
            // until the number is updated.
            Assert.Equal(226, mapped.Count);
            Assert.All(mapped, t => Assert.Contains(t, created));
            // No pending migrations means every migration known to the context was applied to the
            // file.
            Assert.Empty(await context.Database.GetPendingMigrationsAsync());
        }

        [Fact]
        public async Task SavedEntityIsReadBackFromTheMigratedFile()
        {
            using (var context = new IxraNixSqlite(ConnectionString))
            {
                await context.Database.MigrateAsync();
                context.Add(new FontStyle { Id = 7, Name = "Italic", Value = "italic" });
                // SaveChangesAsync returns the number of rows written, so 1 confirms a single
                // insert.
                Assert.Equal(1, await context.SaveChangesAsync());
            }

            // A new context has an empty change tracker, so the entity has to come from the file
            // rather than from memory.
            using (var context = new IxraNixSqlite(ConnectionString))
            {
                var style = await context.FontStyles.SingleAsync(f => f.Id == 7);
                Assert.Equal("Italic", style.Name);
                Assert.Equal("italic", style.Value);
            }
        }

        public void Dispose()
        {
            if (System.IO.File.Exists(_file))
                System.IO.File.Delete(_file);
        }
    }
}
