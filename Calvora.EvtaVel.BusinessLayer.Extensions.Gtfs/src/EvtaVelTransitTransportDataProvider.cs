/*
 * Declares a configurable GTFS transport data provider by closing the generic transit provider
 * base over the GTFS transport, trip, route, disruption and message types. Each instance hands its
 * HTTP client, caching store, logger and optional update tracker and scheduler straight to the
 * base, and this class adds no state or behaviour of its own. Its one static method lists the
 * settings the provider accepts, each tied to a key constant that resolves through the inherited
 * members.
 */
using Calvora.EvtaVel.BusinessLayer.Caching;
using Calvora.EvtaVel.BusinessLayer.Scheduler;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Template;
using Calvora.Common.Logging;
using System.Collections.Generic;
using System.Net.Http;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs;

/// <summary>
/// A data provider that allows users to insert information about Gtfs data and display it in
/// Designs. This allows users to keep their Gtfs data up to date with very little effort. Similar
/// to the other transport data providers we have for specific ITS providers.
/// </summary>
/// <seealso cref="BaseDataProvider" />
[DataProviderDefinition("EvtaVelTransitTransportDataProvider", "8ebdd891-281c-41f4-8b97-7bcf6ea6f307", true)]
public class EvtaVelTransitTransportDataProvider
    : BaseEvtaVelTransitTransportDataProvider<GtfsTransportData, GtfsTripData, GtfsRouteData<GtfsTripData>,
        GtfsServiceDisruption, GtfsTransportMessage>
{
    #region Constructors

    /// <summary>
    /// Passes every dependency unchanged to the base constructor; the update tracker and scheduler
    /// default to null, so a caller may supply only the HTTP client, caching store and logger.
    /// </summary>
    public EvtaVelTransitTransportDataProvider(HttpClient httpClient, ICachingStore cachingStore, ICalvoraLogger logger,
        ExternalDataUpdateTracker externalDataUpdateTracker = null,
        Calvora.Common.Scheduler.IScheduler scheduler = null)
        : base(httpClient, cachingStore, logger, externalDataUpdateTracker, scheduler)
    {
    }

    #endregion Constructors

    #region Public Methods

    /// <summary>
    /// Returns the 24 settings the provider exposes, in a fixed order, each as a field type and key
    /// name with an optional default and sign rule. Because the method is static, it can be called
    /// without building an instance and reads no instance state.
    /// </summary>
    public static IEnumerable<ConfigurationField> GetConfigurationFields()
    {
        // A new list is built on every call, so a caller that edits it does not change what later
        // calls return. Defaults are stored as strings whatever the field type: the departure date
        // buffer starts at "1" and the show-all-service-alerts checkbox starts at "true", while
        // the other fields set no default. All four number fields have AllowNegativeValue set to
        // false. The update frequency and download time of day are plain text fields, so their
        // values arrive as free text.
        return new List<ConfigurationField>
        {
            new ConfigurationField { FieldType = DynamicFieldType.Text, KeyName = SERVICE_URL },
            new ConfigurationField { FieldType = DynamicFieldType.Text, KeyName = TRANSPORT_DATAPROVIDERS_IDS },
            new ConfigurationField { FieldType = DynamicFieldType.Text, KeyName = GTFS_UPDATE_FREQUENCY },
            new ConfigurationField { FieldType = DynamicFieldType.Text, KeyName = ZIP_DOWNLOAD_TIME_OF_DAY },
            new ConfigurationField
                { FieldType = DynamicFieldType.Number, KeyName = DELAYS_BUFFER, AllowNegativeValue = false },
            new ConfigurationField
                { FieldType = DynamicFieldType.Number, KeyName = NEXT_STOPTIME_BUFFER, AllowNegativeValue = false },
            new ConfigurationField
                { FieldType = DynamicFieldType.Checkbox, KeyName = ASSUME_LAST_STOP_NOPICKUP },
            new ConfigurationField
                { FieldType = DynamicFieldType.Number, KeyName = DEPARTURE_DATE_BUFFER, DefaultValue = "1", AllowNegativeValue = false },
            new ConfigurationField
                { FieldType = DynamicFieldType.Checkbox, KeyName = BILINGUAL_ROUTES },
            new ConfigurationField
                { FieldType = DynamicFieldType.Checkbox, KeyName = BILINGUAL_TRIPS },
            new ConfigurationField
                { FieldType = DynamicFieldType.Text, KeyName = BILINGUAL_GROUP_DELIMITER },
            new ConfigurationField
                { FieldType = DynamicFieldType.Text, KeyName = BILINGUAL_SUBGROUP_DELIMITER },
            new ConfigurationField
                { FieldType = DynamicFieldType.Checkbox, KeyName = ROUND_ARRIVAL_DEPARTURE_TO_ONE_MINUTE },
            new ConfigurationField
                { FieldType = DynamicFieldType.Checkbox, KeyName = APPLY_RT_DELAY_TO_ARRIVAL_AND_DEPARTURE },
            new ConfigurationField
                { FieldType = DynamicFieldType.Checkbox, KeyName = STRICT_TRIP_ID_MATCHING },
            new ConfigurationField
                { FieldType = DynamicFieldType.Text, KeyName = ROUTE_LONG_NAME_REGEX },
            new ConfigurationField
                { FieldType = DynamicFieldType.Text, KeyName = ROUTE_DESC_REGEX },
            new ConfigurationField
                { FieldType = DynamicFieldType.Text, KeyName = TRIP_HEADSIGN_REGEX },
            new ConfigurationField
                { FieldType = DynamicFieldType.Text, KeyName = TRIP_SHORT_NAME_REGEX },
            new ConfigurationField
                { FieldType = DynamicFieldType.Text, KeyName = STOP_HEADSIGN_REGEX },
            new ConfigurationField
                { FieldType = DynamicFieldType.Text, KeyName = STOP_LABEL_REGEX },
            new ConfigurationField
                { FieldType = DynamicFieldType.Checkbox, KeyName = REUSE_GTFS_RT_RESPONSE },
            new ConfigurationField
                { FieldType = DynamicFieldType.Number, KeyName = PERSIST_GTFS_RT_RESPONSE_FOR_X_SECONDS, AllowNegativeValue = false },
            new ConfigurationField
                { FieldType = DynamicFieldType.Checkbox, KeyName = SHOW_ALL_SERVICE_ALERTS, DefaultValue = "true" }
        };
    }

    #endregion Public Methods
}
