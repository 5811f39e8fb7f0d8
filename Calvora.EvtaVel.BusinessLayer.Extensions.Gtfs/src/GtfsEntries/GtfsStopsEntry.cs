/*
 * Maps one stop row from CSV. Names, codes, descriptions, URLs and platform codes are lists of
 * TranslationValue. Coordinates and wheelchair boarding are nullable for rows that omit them.
 * Location type and parent station are kept as text.
 */
using CsvHelper.Configuration.Attributes;
using System.Collections.Generic;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries
{
    public class GtfsStopsEntry
    {
        [Name("stop_id")]
        public string StopId { get; set; }

        [Name("stop_code")]
        public List<TranslationValue> StopCode { get; set; } = new();

        [Name("stop_name")]
        public List<TranslationValue> StopName { get; set; } = new();

        [Name("stop_desc")]
        public List<TranslationValue> StopDesc { get; set; } = new();

        /// <summary>
        /// Null when the cell is empty, so stops without coordinates still load.
        /// </summary>
        [Name("stop_lat")]
        public double? StopLat { get; set; }

        [Name("stop_lon")]
        public double? StopLon { get; set; }

        [Name("zone_id")]
        public string ZoneId { get; set; }

        [Name("stop_url")]
        public List<TranslationValue> StopUrl { get; set; } = new();

        [Name("location_type")]
        public string LocationType { get; set; }

        [Name("parent_station")]
        public string ParentStation { get; set; }

        [Name("platform_code")]
        public List<TranslationValue> PlatformCode { get; set; } = new();

        [Name("wheelchair_boarding")]
        public int? WheelchairBoarding { get; set; }
    }
}
