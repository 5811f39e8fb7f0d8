/*
 * Pairs a long Id with its required Hierarchy string.
 */
using System.Diagnostics.CodeAnalysis;
namespace Calvora.DAL.Entities
{
    [ExcludeFromCodeCoverage]
    public class PlayerHierarchy
    {
        public long Id { get; set; }
        public string Hierarchy { get; set; } = null!;
    }
}
