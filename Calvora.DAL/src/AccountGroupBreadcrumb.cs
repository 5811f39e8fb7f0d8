/*
 * Holds one optional string Value, excluded from code coverage.
 */
using System.Diagnostics.CodeAnalysis;
namespace Calvora.DAL.Entities
{
    [ExcludeFromCodeCoverage]
    public class AccountGroupBreadcrumb
    {
        public String? Value { get; set; }
    }
}
