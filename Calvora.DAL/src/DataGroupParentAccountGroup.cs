/*
 * Holds one group id, stored as a database int though typed long, and a DirectParent flag.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics.CodeAnalysis;
namespace Calvora.DAL.Entities
{
    [ExcludeFromCodeCoverage]
    public class DataGroupParentAccountGroup
    {
        [Column(TypeName = "int")]
        public long Value { get; set; }
        public bool DirectParent { get; set; }
    }
}
