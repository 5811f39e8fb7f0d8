/*
 * Declares the remarques table's primary key and its foreign key to inscriptions, turning column
 * names given as strings into the selector lambdas CreateTableBuilder expects. One name becomes x
 * => x.Name; several are wrapped in a System.Tuple.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations.Builders;

namespace Calvora.DAL.RealEstate.Migrations
{
    public partial class Initial : Migration
    {
        private static void RemarquesConstraints<TColumns>(CreateTableBuilder<TColumns> table)
        {
            table.PrimaryKey("PK_remarques", Columns<TColumns>("NO_INSCRIPTION", "NO_REMARQUE", "CODE_LANGUE", "ORDRE_AFFICHAGE"));
            // Deleting an inscriptions row also deletes its remarques rows; updates take no
            // action.
            table.ForeignKey("FK_remarques_inscriptions_NO_INSCRIPTION", Columns<TColumns>("NO_INSCRIPTION"), "inscriptions", "NO_INSCRIPTION", null, ReferentialAction.NoAction, ReferentialAction.Cascade);
        }

        private static Expression<Func<TColumns, object>> Columns<TColumns>(params string[] names)
        {
            var x = Expression.Parameter(typeof(TColumns), "x");
            // Each name must match a property of TColumns, or Expression.Property throws.
            var properties = names.Select(name => Expression.Property(x, name)).ToArray();
            Expression body;
            if (properties.Length == 1)
            {
                body = properties[0];
            }
            else
            {
                var types = properties.Select(p => p.Type).ToArray();
                // For the four key columns this resolves System.Tuple`4 over their four property
                // types.
                var tupleType = Type.GetType("System.Tuple`" + types.Length).MakeGenericType(types);
                body = Expression.New(tupleType.GetConstructor(types), properties);
            }
            // The cast to object fits the Func<TColumns, object> signature the builder methods
            // take.
            return Expression.Lambda<Func<TColumns, object>>(Expression.Convert(body, typeof(object)), x);
        }
    }
}
