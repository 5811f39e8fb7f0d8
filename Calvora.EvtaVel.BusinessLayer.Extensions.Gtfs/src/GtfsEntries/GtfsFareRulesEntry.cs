using CsvHelper.Configuration.Attributes;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries
{
    /// <summary>
    /// One fare rule row; every id here is read as an integer.
    /// </summary>
    public class GtfsFareRulesEntry
    {
        [Name("fare_id")]
        public int FareId { get; set; }

        [Name("route_id")]
        public int RouteId { get; set; }

        [Name("origin_id")]
        public int OriginId { get; set; }

        [Name("destination_id")]
        public int DestinationId { get; set; }

        [Name("contains_id")]
        public int ContainsId { get; set; }
    }
}
