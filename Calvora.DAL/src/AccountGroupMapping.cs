/*
 * Holds one required Mapping string, excluded from code coverage.
 */
using System.Diagnostics.CodeAnalysis;
namespace Calvora.DAL.Entities
{
    [ExcludeFromCodeCoverage]
    public class AccountGroupMapping
    {
        public string Mapping { get; set; } = null!;
    }
}
