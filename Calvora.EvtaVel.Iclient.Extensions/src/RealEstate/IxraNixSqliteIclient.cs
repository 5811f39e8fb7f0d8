/*
 * A SQLite data context opened on the connection string of a LocalRealEstateDatabaseInstance. The
 * given ILogger is wrapped in a LoggerFactory only when IclientGlobalConfiguration.Debug is set;
 * otherwise null is passed.
 */
using Calvora.DAL.RealEstate.Entities;
using Calvora.EvtaVel.Iclient.Common.Configuration;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.Iclient.Extensions.RealEstate
{
    /// <summary>
    /// A sqlite based data context
    /// </summary>
    public class IxraNixSqliteIclient : SyneRioDataContextSqlite
    {
        public IxraNixSqliteIclient(LocalRealEstateDatabaseInstance databaseInstance, ILogger logger)
            : base(databaseInstance.GetConnectionString(),
                  IclientGlobalConfiguration.Debug ? new LoggerFactory(logger) : null)
        {
        }
    }
}
