using System.Data.Common;
using System.Text.RegularExpressions;
using Microsoft.EntityFrameworkCore.Diagnostics;

namespace Calvora.DAL.Entities;

/// <summary>
/// The business layer's raw queries are written for SQL Server (dbo. schema, TOP(n), CONVERT, ISNULL, OPENJSON, breadcrumbs functions); on the
/// local Sqlite database each command is put into Sqlite's forms just before it runs.
/// </summary>
public class SqlServerDialectInterceptor : DbCommandInterceptor
{
    public static string ToSqlite(string sql)
    {
        sql = Regex.Replace(sql, @"\[?dbo\]?\.", "", RegexOptions.IgnoreCase);
        sql = Regex.Replace(sql, @"\bOPENJSON\(([^()]*)\)(\s*WITH\s*\(\s*\[Value\]\s*\w+\s*'\$'\s*\))?", "(SELECT value FROM json_each($1))", RegexOptions.IgnoreCase);
        // A breadcrumbs function over a comma-joined id list reads the database's view of that name, filtered to the ids.
        sql = Regex.Replace(sql, @"\b(Get\w+Breadcrumbs)\(([^()]*)\)", "(SELECT * FROM $1 WHERE ',' || $2 || ',' LIKE '%,' || Id || ',%')", RegexOptions.IgnoreCase);
        sql = Regex.Replace(sql, @"\bISNULL\(", "IFNULL(", RegexOptions.IgnoreCase);
        sql = Regex.Replace(sql, @"\bCONVERT\(\s*(\w+)\s*,\s*([^()]+?)\)", "CAST($2 AS $1)", RegexOptions.IgnoreCase);
        var top = Regex.Match(sql, @"\bSELECT\s+TOP\s*\(?\s*([\w@]+)\s*\)?", RegexOptions.IgnoreCase);
        return top.Success ? sql.Remove(top.Index, top.Length).Insert(top.Index, "SELECT ").TrimEnd().TrimEnd(';') + " LIMIT " + top.Groups[1].Value : sql;
    }

    public override InterceptionResult<DbDataReader> ReaderExecuting(DbCommand command, CommandEventData eventData, InterceptionResult<DbDataReader> result)
    {
        command.CommandText = ToSqlite(command.CommandText);
        return result;
    }

    public override ValueTask<InterceptionResult<DbDataReader>> ReaderExecutingAsync(DbCommand command, CommandEventData eventData, InterceptionResult<DbDataReader> result, CancellationToken cancellationToken = default)
    {
        command.CommandText = ToSqlite(command.CommandText);
        return ValueTask.FromResult(result);
    }

    public override InterceptionResult<int> NonQueryExecuting(DbCommand command, CommandEventData eventData, InterceptionResult<int> result)
    {
        command.CommandText = ToSqlite(command.CommandText);
        return result;
    }

    public override ValueTask<InterceptionResult<int>> NonQueryExecutingAsync(DbCommand command, CommandEventData eventData, InterceptionResult<int> result, CancellationToken cancellationToken = default)
    {
        command.CommandText = ToSqlite(command.CommandText);
        return ValueTask.FromResult(result);
    }
}
