using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;
using Calvora.DAL.RealEstate.Entities;

namespace Calvora.DAL.RealEstate
{
    /// <summary>
    /// Implemetation of EF7 requirement to construct MigrationsContext at design time.
    /// No runtime services are available at design time, consequently this class is required
    /// to provide constructor parameter values.
    /// </summary>
    class SyneRioDataContextFactory : IDesignTimeDbContextFactory<SyneRioDataContextSqlite>      
    {
        /// <summary>
        /// The relative path resolves against the tooling's working directory, so migrations run
        /// against the evvavio.db found there; null passes no logger.
        /// </summary>
        public SyneRioDataContextSqlite CreateDbContext(string[] args)
        {
            // args not used in this sample
            return new SyneRioDataContextSqlite("Data Source=evvavio.db", null);

        }
    }

}
