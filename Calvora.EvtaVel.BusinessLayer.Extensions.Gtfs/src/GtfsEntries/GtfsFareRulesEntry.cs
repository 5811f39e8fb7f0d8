using CsvHelper.Configuration.Attributes;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries
{
    /// <summary>
    /// One fare rule row; every id here is read as text, like the ids it refers to.
    /// </summary>
    public class GtfsFareRulesEntry
    {
        [Name("fare_id")]
        public string FareId { get; set; }

        [Name("route_id")]
        public string RouteId { get; set; }

        [Name("origin_id")]
        public string OriginId { get; set; }

        [Name("destination_id")]
        public string DestinationId { get; set; }

        [Name("contains_id")]
        public string ContainsId { get; set; }
    }
}
