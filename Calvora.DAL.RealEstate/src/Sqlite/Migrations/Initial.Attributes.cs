using Calvora.DAL.RealEstate.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Calvora.DAL.RealEstate.Sqlite.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(SyneRioDataContextSqlite))]
    [Migration("20250925234930_Initial")]
    public partial class Initial : Migration
    {
    }
}
