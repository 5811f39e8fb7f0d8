using Calvora.DAL.RealEstate.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;

#pragma warning disable 219, 612, 618
#nullable disable

namespace Calvora.DAL.RealEstate.Sqlite.Migrations
{
    partial class SyneRioDataContextSqliteModelSnapshot : ModelSnapshot
    {
    }
}
