/*
 * Turns the generic GTFS base provider into a concrete one by closing it over the GTFS transport,
 * trip, route, disruption and message types, and adds little of its own. The constructor body is
 * empty, so the HTTP client, cache, logger, scheduler and time provider are used only by the base.
 * The class also lists the configuration fields that can be set for a feed. It also gives the base
 * a file size limit through an overridden property backed by a process-wide static setting.
 */
using Calvora.Common.Logging;
using Calvora.Common.Scheduler;
using Calvora.EvtaVel.BusinessLayer.Caching;
using Calvora.EvtaVel.BusinessLayer.Scheduler;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Template;
using Calvora.EvtaVel.Transit;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Net.Http;
using TimeZoneConverter;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs
{
    /// <summary>
    /// The attribute pairs the provider with a name and a fixed identifier, and the five type
    /// arguments decide which model types the inherited logic works with.
    /// </summary>
    [DataProviderDefinition("GtfsDataProvider", "b4a69378-e480-40b2-8b79-3753c7f32d4e")]
    public class GtfsDataProvider : BaseGtfsDataProvider<
        GtfsTransportData,
        GtfsTripData,
        GtfsRouteData<GtfsTripData>,
        GtfsServiceDisruption,
        GtfsTransportMessage>
    {
        /// <summary>
        /// The last three dependencies are optional and reach the base as null when omitted; what a
        /// null tracker, scheduler or time provider means is decided there.
        /// </summary>
        public GtfsDataProvider(
            HttpClient httpClient,
            ICachingStore cachingStore,
            ICalvoraLogger logger,
            ExternalDataUpdateTracker externalDataUpdateTracker = null,
            IScheduler scheduler = null,
            TimeProvider timeProvider = null)
            : base(
                  httpClient,
                  cachingStore,
                  logger,
                  externalDataUpdateTracker,
                  scheduler,
                  timeProvider)
        {
        }

        /// <summary>
        /// Builds a new list on every call, so a caller that edits the result cannot change what
        /// later callers receive. Only two fields carry a DefaultValue, always as a string:
        /// DEPARTURE_DATE_BUFFER starts at "1" and SHOW_ALL_SERVICE_ALERTS at "true". Each Number
        /// field rejects negative input.
        /// </summary>
        public static IEnumerable<ConfigurationField> GetConfigurationFields() =>
            new List<ConfigurationField>()
            {
                new ConfigurationField(){ FieldType = DynamicFieldType.Text, KeyName = GTFS_URL },
                new ConfigurationField(){ FieldType = DynamicFieldType.Text, KeyName = GTFS_RT_URL},
                new ConfigurationField(){ FieldType = DynamicFieldType.Text, KeyName = GTFS_RT_VEHICLE_POSITIONS_URL},
                new ConfigurationField(){ FieldType = DynamicFieldType.Text, KeyName = GTFS_RT_SERVICE_ALERTS_URL},
                new ConfigurationField(){ FieldType = DynamicFieldType.Text, KeyName = GTFS_UPDATE_FREQUENCY},
                new ConfigurationField(){ FieldType = DynamicFieldType.Text, KeyName = ZIP_DOWNLOAD_TIME_OF_DAY},
                new ConfigurationField(){ FieldType = DynamicFieldType.Number, KeyName = DELAYS_BUFFER, AllowNegativeValue = false},
                new ConfigurationField(){ FieldType = DynamicFieldType.Number, KeyName = NEXT_STOPTIME_BUFFER, AllowNegativeValue = false},
                new ConfigurationField(){ FieldType = DynamicFieldType.Checkbox, KeyName = ASSUME_LAST_STOP_NOPICKUP},
                new ConfigurationField(){ FieldType = DynamicFieldType.Number, KeyName = DEPARTURE_DATE_BUFFER, DefaultValue = "1", AllowNegativeValue = false},
                new ConfigurationField(){ FieldType = DynamicFieldType.Checkbox, KeyName = BILINGUAL_ROUTES},
                new ConfigurationField(){ FieldType = DynamicFieldType.Checkbox, KeyName = BILINGUAL_TRIPS},
                new ConfigurationField(){ FieldType = DynamicFieldType.Text, KeyName = BILINGUAL_GROUP_DELIMITER},
                new ConfigurationField(){ FieldType = DynamicFieldType.Text, KeyName = BILINGUAL_SUBGROUP_DELIMITER},
                new ConfigurationField(){ FieldType = DynamicFieldType.Checkbox, KeyName = ROUND_ARRIVAL_DEPARTURE_TO_ONE_MINUTE},
                new ConfigurationField(){ FieldType = DynamicFieldType.Checkbox, KeyName = APPLY_RT_DELAY_TO_ARRIVAL_AND_DEPARTURE},
                new ConfigurationField(){ FieldType = DynamicFieldType.Checkbox, KeyName = STRICT_TRIP_ID_MATCHING},
                new ConfigurationField(){ FieldType = DynamicFieldType.Text, KeyName = ROUTE_LONG_NAME_REGEX},
                new ConfigurationField(){ FieldType = DynamicFieldType.Text, KeyName = ROUTE_DESC_REGEX},
                new ConfigurationField(){ FieldType = DynamicFieldType.Text, KeyName = TRIP_HEADSIGN_REGEX},
                new ConfigurationField(){ FieldType = DynamicFieldType.Text, KeyName = TRIP_SHORT_NAME_REGEX},
                new ConfigurationField(){ FieldType = DynamicFieldType.Text, KeyName = STOP_HEADSIGN_REGEX},
                new ConfigurationField(){ FieldType = DynamicFieldType.Text, KeyName = STOP_LABEL_REGEX},
                new ConfigurationField(){ FieldType = DynamicFieldType.Checkbox, KeyName = REUSE_GTFS_RT_RESPONSE},
                new ConfigurationField(){ FieldType = DynamicFieldType.Number, KeyName = PERSIST_GTFS_RT_RESPONSE_FOR_X_SECONDS, AllowNegativeValue = false},
                new ConfigurationField(){ FieldType = DynamicFieldType.Checkbox, KeyName = SHOW_ALL_SERVICE_ALERTS, DefaultValue = "true"},
            };

        /// <summary>
        /// Static and writable, so a change reaches every instance at once, including ones already
        /// built, because the override below reads it on each access.
        /// </summary>
        public static long DefaultGtfsFileSizeLimit { get; set; } = 20971520L;

        /// <summary>
        /// Hands the base the shared static limit rather than a per-instance value.
        /// </summary>
        protected override long GtfsFileSizeLimit { get => DefaultGtfsFileSizeLimit; }
    }
}
