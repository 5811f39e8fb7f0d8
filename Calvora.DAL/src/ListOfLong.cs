/*
 * Wraps one long Id as a row shape, excluded from code coverage.
 */
using System.Diagnostics.CodeAnalysis;
namespace Calvora.DAL.Entities
{
    [ExcludeFromCodeCoverage]
    public class ListOfLong
    {
        public long Id { get; set; }
    }
}
