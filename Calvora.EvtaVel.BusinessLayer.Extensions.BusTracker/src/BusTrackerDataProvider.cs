/*
 * Registers a bus tracker data provider under a fixed name and identifier, marked private. Its
 * behaviour comes from BaseBusTrackerDataProvider, set up with the GTFS transport, trip, route,
 * disruption and message types. The constructor only forwards its dependencies, and
 * GetConfigurationFields publishes the settings to be supplied for the provider.
 */
using Calvora.EvtaVel.BusinessLayer.Caching;
using Calvora.EvtaVel.BusinessLayer.Extensions.BusTracker.Api;
using Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs;
using Calvora.EvtaVel.BusinessLayer.Scheduler;
using Calvora.EvtaVel.BusinessLayer.Util;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Transport;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Template;
using Microsoft.Extensions.Logging;
using Calvora.Common.Logging;
using Calvora.Common.Scheduler;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.BusTracker
{
    [DataProviderDefinition("BusTrackerDataProvider", "c3e6913e-6edc-45e6-9053-24bc119e7b40", isPrivate: true)]
    public class BusTrackerDataProvider : BaseBusTrackerDataProvider<GtfsTransportData, GtfsTripData, GtfsRouteData<GtfsTripData>, GtfsServiceDisruption, GtfsTransportMessage>
    {
        /// <summary>
        /// The update tracker and scheduler are optional and are passed on as null when omitted.
        /// </summary>
        public BusTrackerDataProvider(HttpClient httpClient, ICachingStore cachingStore, ICalvoraLogger logger, ExternalDataUpdateTracker? externalDataUpdateTracker = null, IScheduler? scheduler = null) : base(httpClient, cachingStore, logger, externalDataUpdateTracker, scheduler)
        {
        }

        /// <summary>
        /// Returns six fields. Five are text settings: service URL, transport provider IDs, zip
        /// download frequency, and the bus tracker API URL and key. The sixth is the numeric
        /// PERSIST_BUSTRACKER_RESPONSE_FOR_X_SECONDS setting. A new list is built on every call.
        /// </summary>
        public static IEnumerable<ConfigurationField> GetConfigurationFields()
        {
            return new List<ConfigurationField>
            {
                new ConfigurationField {
                    FieldType = DynamicFieldType.Text,
                    KeyName = "ServiceUrl",
                },
                new ConfigurationField {
                    FieldType = DynamicFieldType.Text,
                    KeyName = "TransportDataProvidersIds",
                },
                new ConfigurationField{
                    FieldType = DynamicFieldType.Text,
                    KeyName = "ZipDownloadFrequency",
                },
                new ConfigurationField{
                    FieldType = DynamicFieldType.Text,
                    KeyName = BUSTRACKER_API_URL
                },
                new ConfigurationField{
                    FieldType = DynamicFieldType.Text,
                    KeyName = BUSTRACKER_API_KEY
                },
                new ConfigurationField
                {
                    FieldType = DynamicFieldType.Number,
                    KeyName = PERSIST_BUSTRACKER_RESPONSE_FOR_X_SECONDS
                }
            };
        }
    }
}
