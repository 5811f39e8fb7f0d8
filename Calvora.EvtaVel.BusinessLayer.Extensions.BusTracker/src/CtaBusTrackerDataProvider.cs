/*
 * Extends the bus tracker provider with the CTA customer alerts service. When an alerts URL is
 * configured, the outage step queries active alerts for the clip's routes and turns each alert
 * into a CtaTransportMessage carrying its severity, timing and affected routes and stops. Routes
 * named by type B services in any alert are then flagged HasAlert in the transport data.
 * Exceptions in that step are caught, so a failing alerts call does not propagate out of it.
 */
using Calvora.EvtaVel.BusinessLayer.Caching;
using Calvora.EvtaVel.BusinessLayer.Extensions.BusTracker.CtaCustomerAlerts;
using Calvora.EvtaVel.BusinessLayer.Extensions.BusTracker.Api;
using Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs;
using Calvora.EvtaVel.BusinessLayer.Scheduler;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Transport;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Template;
using Microsoft.Extensions.Logging;
using System.Text.Json;
using Calvora.Common.Logging;
using Calvora.Common.Scheduler;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.BusTracker
{
    [DataProviderDefinition("CtaBusTrackerDataProvider", "260f7a90-6e83-4af7-85cc-88874b0fe5b3", isPrivate:true)]
    public class CtaBusTrackerDataProvider : BaseBusTrackerDataProvider<CtaTransportData, GtfsTripData, GtfsRouteData<GtfsTripData>, GtfsServiceDisruption, CtaTransportMessage>
    {
        /// <summary>
        /// Forwards every dependency unchanged to the base provider.
        /// </summary>
        public CtaBusTrackerDataProvider(HttpClient httpClient, ICachingStore cachingStore, ICalvoraLogger logger, ExternalDataUpdateTracker? externalDataUpdateTracker = null, IScheduler? scheduler = null) : base(httpClient, cachingStore, logger, externalDataUpdateTracker, scheduler)
        {
        }

        /// <summary>
        /// Configuration key under which the alerts service base URL is stored;
        /// GetConfigurationFields also lists it.
        /// </summary>
        protected const string ALERTS_API_URL = "AlertsApiUrl";

        /// <summary>
        /// Re-read from the configuration on every access; yields null when there is no
        /// configuration, no values or no matching key.
        /// </summary>
        protected string? alertsApiUrl => Configuration?.ConfigurationValues?.FirstOrDefault(c => c.Key == ALERTS_API_URL)?.Value;

        private CtaCustomerAlertsApi? _alertsApi;

        /// <summary>
        /// Created once on first access with the URL current at that moment, so later configuration
        /// changes do not reach it. Its constructor reads the URL's length, which is why the outage
        /// step checks the URL before touching this property.
        /// </summary>
        protected CtaCustomerAlertsApi AlertsApi => _alertsApi ?? (_alertsApi = new CtaCustomerAlertsApi(alertsApiUrl, httpClient));

        /// <summary>
        /// Same fields as BusTrackerDataProvider plus a text field for the alerts URL, seven in
        /// total.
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
                    FieldType = DynamicFieldType.Text,
                    KeyName = ALERTS_API_URL
                },
                new ConfigurationField
                {
                    FieldType = DynamicFieldType.Number,
                    KeyName = PERSIST_BUSTRACKER_RESPONSE_FOR_X_SECONDS
                }
            };
        }

        protected override async Task AddServicesOutagesToDataAsync(CtaTransportData data, TransportClip transportClip)
        {
            // Leaves data unchanged when no alerts URL is set.
            if(string.IsNullOrEmpty(alertsApiUrl))
            {
                return;
            }
            // Messages are appended as each alert is converted, but routes are flagged only after
            // the loop. An exception partway through therefore keeps the messages already added
            // and marks no routes.
            try
            {
                //CustomerAlerts supports multiple routes.
                //The route id passed in is the part of the route id after the ':' separator.
                var routeIDs = await GetValidRoutesForClip(transportClip).ConfigureAwait(false);
                List<string> routesWithAlerts = new();
                // Only the part after the first ':' is sent, so "1:22" becomes "22". An ID without
                // ':' is sent whole, because IndexOf returns -1 and Substring(0) is the full
                // string.
                var alerts = await AlertsApi.GetAlertsAsync(routeIDs.Select(s => s.Substring(s.IndexOf(':') + 1))).ConfigureAwait(false);
                foreach (var alert in alerts)
                {
                    // Flags arrive as strings, so only "1" sets MajorAlert or TBD, and a severity
                    // score that does not parse becomes 0. Every message is typed Urgent
                    // regardless of severity, and the headline and short description form its
                    // single en-US content entry.
                    var message = new CtaTransportMessage
                    {
                        AlertId = alert.AlertId,
                        EventStart = alert.EventStart,
                        EventEnd = alert.EventEnd,
                        FullDescription = alert.FullDescription?.CdataSection,
                        MajorAlert = alert.MajorAlert == "1",
                        SeverityColor = alert.SeverityColor,
                        SeverityScore = int.TryParse(alert.SeverityScore, out var score) ? score : 0,
                        TBD = alert.TBD == "1",
                        Impact = alert.Impact,
                        Type = TransportMessageItemType.Urgent.ToString(),
                        Content = new List<TransportMessageContent>(1)
                        {
                            new TransportMessageContent
                            {
                                Title = alert.Headline,
                                Text = alert.ShortDescription,
                                LanguageCode = "en-US"
                            }
                        }
                    };
                    // A missing impacted-service list is treated as empty, which leaves both
                    // affected lists unchanged.
                    foreach (var service in alert.ImpactedService?.Service ?? new())
                    {
                        // Types B and R map identically to affected routes and T maps to affected
                        // stops; any other type is ignored.
                        if(service.ServiceType == "B")
                        {
                            message.AffectedRoutesList.Add(new TransportMessageRouteInfo
                            {
                                RouteId = service.ServiceId,
                                RouteColor = service.ServiceBackColor,
                                RouteTextColor = service.ServiceTextColor,
                                RouteShortName = service.ServiceId,
                                RouteLabel = service.ServiceName
                            });
                        }
                        if (service.ServiceType == "R")
                        {
                            message.AffectedRoutesList.Add(new TransportMessageRouteInfo
                            {
                                RouteId = service.ServiceId,
                                RouteColor = service.ServiceBackColor,
                                RouteTextColor = service.ServiceTextColor,
                                RouteShortName = service.ServiceId,
                                RouteLabel = service.ServiceName
                            });
                        }
                        if(service.ServiceType == "T")
                        {
                            message.AffectedStopsList.Add(new TransportMessageStopInfo
                            {
                                StopId = service.ServiceId,
                                StopCode = service.ServiceId,
                                StopLabel = service.ServiceName
                            });
                        }
                    }
                    // Only type B services feed the route flags, so services of type R appear in
                    // the message but flag no route.
                    routesWithAlerts.AddRange((alert.ImpactedService?.Service ?? new()).Where(e => e.ServiceType == "B").Select(e=>e.ServiceId).Distinct());
                    data.Messages.Add(message);
                }
                //Mark routes as having alerts
                foreach(var routeWithAlert in routesWithAlerts.Distinct())
                {
                    // Matching compares the route short name with the service ID; a route whose
                    // short name matches no alerted ID stays unflagged.
                    foreach (var route in data.Routes.Where(r => r.RouteShortName == routeWithAlert))
                    {
                        route.HasAlert = true;
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
