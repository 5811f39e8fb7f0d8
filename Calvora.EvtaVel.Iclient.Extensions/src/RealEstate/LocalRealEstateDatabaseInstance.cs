/*
 * Holds the connection string of the local real estate SQLite database and hands out contexts over
 * it. GetContext builds a new SyneRioDataContextSqlite with query tracking turned off.
 * MigrateAsync uses one such context to bring the schema up to date, and recreates the database
 * when migration hits an object that already exists. The optional logger only reports when
 * migration starts and ends.
 */
using System;
using System.Threading.Tasks;
using Calvora.DAL.RealEstate.Entities;
using Calvora.EvtaVel.Iclient.Common.Configuration;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.Iclient.Extensions.RealEstate
{
    public class LocalRealEstateDatabaseInstance
    {
        ILogger? _logger;
        string _connectionString;

        /// <summary>
        /// Internal so that IxraNixSqliteIclient can open its own context on the same database.
        /// </summary>
        internal string GetConnectionString()
        {
            return _connectionString;
        }

        public LocalRealEstateDatabaseInstance(string connectionstring, ILogger? logger = null)
        {
            _logger = logger;

            _connectionString = connectionstring;
        }

        /// <summary>
        /// Get a context to connect to the local database
        /// </summary>
        /// <returns></returns>
        public SyneRioDataContext GetContext()
        {
            // Each call returns a new context, which the caller owns and must dispose. Queries run
            // without tracking, so entities read through it are not watched for changes.
            var _localDataContext = new SyneRioDataContextSqlite(_connectionString);
            _localDataContext.ChangeTracker.QueryTrackingBehavior = QueryTrackingBehavior.NoTracking;

            return _localDataContext;
        }

        /// <summary>
        /// Create or update the realestate database
        /// </summary>
        /// <returns></returns>
        public async Task MigrateAsync()
        {
            _logger?.LogInformation("Migrating real estate database");

            using var context = GetContext();

            try
            {
                await context.Database.MigrateAsync();
            }
            catch (Microsoft.Data.Sqlite.SqliteException e)
            {
                // On a SQLite "already exists" failure, the whole database is deleted and migrated
                // again from empty, so its stored rows are lost. Any other SQLite error is
                // rethrown unchanged.
                if (e.Message.IndexOf("already exists") >= 0)
                {
                    await context.Database.EnsureDeletedAsync();
                    await context.Database.MigrateAsync();
                }
                else
                {
                    throw;
                }
            }

            _logger?.LogInformation("Database migration completed");

        }
    }
}
