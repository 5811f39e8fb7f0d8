using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Calvora.DAL.RealEstate.Entities;

namespace Calvora.DAL.RealEstate.Migrations
{
    [DbContext(typeof(SyneRioDataContext))]
    [Migration("20190315132535_Initial")]
    public partial class Initial : Migration
    {
    }
}
