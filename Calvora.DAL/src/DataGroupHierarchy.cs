/*
 * One row of a group tree: id, required name, optional parent group id and level HLevel.
 */
using System.Diagnostics.CodeAnalysis;
namespace Calvora.DAL.Entities
{
    [ExcludeFromCodeCoverage]
    public class DataGroupHierarchy
    {
        public long Id { get; set; }
        public string Name { get; set; } = null!;
        public long? ParentGroup { get; set; }
        public int HLevel { get; set; }
    }
}
