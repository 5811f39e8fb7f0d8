/*
 * Gives EF Core design-time tools, such as migrations, an IxraNixSqlite context on a fixed SQLite
 * file.
 */
using Calvora.DAL.Entities;
using Microsoft.EntityFrameworkCore.Design;

namespace Calvora.DAL.Sqlite;

internal sealed class IxraNixSqliteFactory :
    IDesignTimeDbContextFactory<IxraNixSqlite>
{
    public IxraNixSqlite CreateDbContext(string[] args)
    {
        // Arguments are ignored, and the relative file path resolves against the current working
        // directory.
        return new IxraNixSqlite("Data Source=evvavio.db");
    }
}
