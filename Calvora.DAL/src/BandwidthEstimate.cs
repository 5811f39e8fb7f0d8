/*
 * Holds one byte count as a long, excluded from code coverage.
 */
using System.Diagnostics.CodeAnalysis;
namespace Calvora.DAL.Entities
{
    [ExcludeFromCodeCoverage]
    public class BandwidthEstimate
    {
        public long Bytes { get; set; }
    }

}
