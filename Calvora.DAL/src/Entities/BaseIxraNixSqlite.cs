/*
 * Sets up the SQLite version of the IxraNix model. While the model is built, every DateTimeOffset
 * or nullable DateTimeOffset property of each entity type is mapped through a binary value
 * converter. After that, the base class's model setup runs.
 */
using System;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace Calvora.DAL.Entities;

public abstract class BaseIxraNixSqlite : IxraNix
{
    /// <summary>
    /// SQLite SQL that builds the current time as text and appends an ' +00:00' offset.
    /// </summary>
    protected override string DefaultDateTimeOffset => "datetime('now') || ' +00:00'";

    public BaseIxraNixSqlite(DbContextOptions<IxraNix> options)
        : base(options)
    {
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        foreach (var entityType in modelBuilder.Model.GetEntityTypes())
        {
            var properties = entityType.ClrType.GetProperties()
                .Where(p => p.PropertyType == typeof(DateTimeOffset) || p.PropertyType == typeof(DateTimeOffset?));

            foreach (var property in properties)
            {
                // The entity and property are looked up by name. The converter stores each value
                // as a 64-bit integer rather than as text.
                modelBuilder.Entity(entityType.Name)
                    .Property(property.Name)
                    .HasConversion(new DateTimeOffsetToBinaryConverter());
            }
        }

        base.OnModelCreating(modelBuilder);
    }
}
