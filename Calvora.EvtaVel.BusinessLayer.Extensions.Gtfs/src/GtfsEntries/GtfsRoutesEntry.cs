/*
 * Maps one route row from CSV. The text fields shown to users are lists of TranslationValue, so
 * one route can carry several values per field. RouteType, colours and sort order are kept as
 * read. Continuous pickup and drop-off default to Unavailable.
 */
using CsvHelper.Configuration.Attributes;
using Calvora.EvtaVel.Transit;
using System.Collections.Generic;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries
{
    public class GtfsRoutesEntry
    {
        [Name("route_id")]
        public string RouteId { get; set; }

        [Name("agency_id")]
        public string AgencyId { get; set; }

        /// <summary>
        /// Initialised to an empty list so a route built in code never has a null list.
        /// </summary>
        [Name("route_short_name")]
        public List<TranslationValue> RouteShortName { get; set; } = new();

        [Name("route_long_name")]
        public List<TranslationValue> RouteLongName { get; set; } = new();

        [Name("route_desc")]
        public List<TranslationValue> RouteDesc { get; set; } = new();

        [Name("route_type")]
        public int RouteType { get; set; }

        [Name("route_url")]
        public List<TranslationValue> RouteUrl { get; set; } = new();

        [Name("route_color")]
        public string RouteColor { get; set; }

        [Name("route_text_color")]
        public string RouteTextColor { get; set; }

        /// <summary>
        /// Nullable, so routes without a sort order give null instead of zero.
        /// </summary>
        [Name("route_sort_order")]
        public int? RouteSortOrder { get; set; }

        /// <summary>
        /// The attribute covers an empty CSV cell; the initializer covers objects created in code.
        /// </summary>
        [Name("continuous_pickup")]
        [Default(ContinuousType.Unavailable)]
        public ContinuousType ContinuousPickup { get; set; } = ContinuousType.Unavailable;

        [Name("continuous_drop_off")]
        [Default(ContinuousType.Unavailable)]
        public ContinuousType ContinuousDropOff { get; set; } = ContinuousType.Unavailable;
    }
}
