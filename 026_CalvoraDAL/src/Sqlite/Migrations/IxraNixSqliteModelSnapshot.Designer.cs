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
    }
}
