/*
 * One row of a group tree: its id, name, optional parent group id and level HLevel.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics.CodeAnalysis;

namespace Calvora.DAL.Entities
{
    [ExcludeFromCodeCoverage]
    public class AccountGroupHierarchy
    {
        public int Id { get; set; }
        public string? Name { get; set; }

        /// <summary>
        /// Mapped to a database int although typed long, so ParentGroup values must fit in Int32.
        /// </summary>
        [Column(TypeName ="int")]
        public long? ParentGroup { get; set; }
        public int HLevel { get; set; }
    }
}
