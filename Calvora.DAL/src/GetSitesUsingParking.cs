/*
 * Holds a single long Id per row, excluded from code coverage.
 */
using System.Diagnostics.CodeAnalysis;
namespace Calvora.DAL.Entities
{
    [ExcludeFromCodeCoverage]
    public class GetSitesUsingParking
    {
        public long Id { get; set; }
    }

}
