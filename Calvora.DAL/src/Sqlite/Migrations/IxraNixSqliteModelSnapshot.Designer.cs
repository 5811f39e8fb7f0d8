using Calvora.DAL.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace Calvora.DAL.Sqlite.Migrations
{
    internal partial class IxraNixSqliteModelSnapshot : ModelSnapshot
    {
        public IxraNixSqliteModelSnapshot()
        {
        }

        /// <summary>
        /// The model this snapshot holds, which the Initial migration also targets.
        /// </summary>
        internal void BuildTargetModel(ModelBuilder modelBuilder)
            => BuildModel(modelBuilder);
    }
}
