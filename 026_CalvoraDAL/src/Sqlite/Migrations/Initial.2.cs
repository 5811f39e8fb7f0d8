using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Calvora.DAL.Sqlite.Migrations
{
    public partial class Initial : Migration
    {
    }
}
