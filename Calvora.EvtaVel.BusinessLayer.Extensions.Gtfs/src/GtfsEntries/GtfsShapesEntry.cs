/*
 * Maps one shape point row: a latitude and longitude with its position in the shape's point
 * sequence.
 */
using CsvHelper.Configuration.Attributes;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries
{
    public class GtfsShapesEntry
    {
        [Name("shape_id")]
        public string ShapeId { get; set; }

        [Name("shape_pt_lat")]
        public double ShapePtLat { get; set; }

        [Name("shape_pt_lon")]
        public double ShapePtLon { get; set; }

        [Name("shape_pt_sequence")]
        public int ShapePtSequence { get; set; }

        /// <summary>
        /// Kept as text, so no numeric parsing happens and an empty cell stays empty.
        /// </summary>
        [Name("shape_dist_traveled")]
        public string ShapeDistTraveled { get; set; }
    }
}
