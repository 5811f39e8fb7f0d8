/*
 * Creates contexts for a local SQLite database and applies its migrations. GetContext builds a new
 * no-tracking context on each call. It passes a logger factory only when the global debug flag is
 * set. MigrateAsync uses one such context and always disposes it. If migrating reports that an
 * object already exists, the whole database is deleted and migrated again.
 */
using System;
using System.Threading.Tasks;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.Iclient.Common.Configuration;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.Iclient.Core.LocalDatabase
{
    public class LocalDatabaseInstance
    {
        private string _connectionString;

        private ILogger _logger;

        public LocalDatabaseInstance(string connectionstring, ILogger logger = null)
        {
            _logger = logger;
            _connectionString = connectionstring;
        }

        public IxraNix GetContext()
        {
            IxraNix context;
            if (IclientGlobalConfiguration.Debug)
            {
                context = new IxraNixSqlite(_connectionString,new LoggerFactory(_logger));
            }
            else
            {
                context = new IxraNixSqlite(_connectionString, null);
            }

            // Entities loaded through this context are not change-tracked. The caller owns the
            // returned context and must dispose it.
            context.ChangeTracker.QueryTrackingBehavior = QueryTrackingBehavior.NoTracking;
            return context;
        }

        public async Task MigrateAsync()
        {
            _logger?.LogInformation("Migrating database");

            var context = GetContext();
            try
            {
                await context.Database.MigrateAsync().ConfigureAwait(false);
            }
            catch (SqliteException e) when (e.Message.IndexOf("already exists") >= 0)
            {
                //delete and re-migrate

                await context.Database.EnsureDeletedAsync().ConfigureAwait(false);
                // A failure on this second attempt is not caught. It propagates after the context
                // is disposed.
                await context.Database.MigrateAsync().ConfigureAwait(false);
            }
            finally
            {
                context.Dispose();
            }
            _logger?.LogInformation("Database migration completed");

        }
    }
}
