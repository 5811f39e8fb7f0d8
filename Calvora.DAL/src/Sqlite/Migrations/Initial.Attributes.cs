using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Calvora.DAL.Entities;

#nullable disable

namespace Calvora.DAL.Sqlite.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(IxraNixSqlite))]
    [Migration("20260915134314_Initial")]
    public partial class Initial : Migration
    {
        
    }
}
