/*
 * Builds transport schedules from an XML feed fetched over HTTP at the URL held in the provider
 * configuration, as a schedule-only GTFS-style provider. GetScheduleData downloads and parses the
 * feed on each call, keeps stop points whose PublishId matches one of the clip's stop filters and
 * whose departure falls in the clip's time window, and wraps each kept point in its own route
 * holding one trip. GetStops downloads the same feed to list the distinct stop identifiers. The
 * Renravo data classes at the end only bind the base GTFS generic types together.
 */
using System;
using Calvora.EvtaVel.BusinessLayer.Caching;
using Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Transport;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.BusinessLayer.Scheduler;
using Calvora.Common.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Net.Http;
using Calvora.Common.Extensions;
using System.Globalization;
using Calvora.EvtaVel.Template;
using Calvora.Common.Scheduler;
using Calvora.EvtaVel.BusinessLayer.Data.Transport;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Renravo;

[DataProviderDefinition(name: "RenravoDataProvider", guid: "cf77ae96-6e71-4af1-bb75-7ce798de1d05")]
public class RenravoDataProvider : BaseGtfsDataProvider<RenravoTransportData, RenravoTripData, RenravoRouteData, GtfsServiceDisruption, GtfsTransportMessage>
{
    /// <summary>
    /// Configuration key shared by GetConfigurationFields, which declares the field, and XmlUrl,
    /// which reads it.
    /// </summary>
    protected const string XML_URL = "XmlUrl";

    /// <summary>
    /// First configured value under the key, or null when no entry exists; both fetching methods
    /// return null in that case.
    /// </summary>
    protected string XmlUrl => this.Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == XML_URL)?.Value;

    protected override bool SupportsLiveData => false;

    protected override bool SupportsScheduleData => true;

    /// <summary>
    /// Feed times carry no offset, so they are read as local times in this zone before conversion
    /// to UTC.
    /// </summary>
    protected override TimeZoneInfo TimeZone => TimeZoneInfo.FindSystemTimeZoneById("Morocco Standard Time");

    public RenravoDataProvider(HttpClient httpClient, ICachingStore cachingStore,
        ICalvoraLogger logger, ExternalDataUpdateTracker? externalDataUpdateTracker = null, Calvora.Common.Scheduler.IScheduler? scheduler = null)
        : base(httpClient, cachingStore, logger, externalDataUpdateTracker, scheduler)
    {
    }

    public static IEnumerable<ConfigurationField> GetConfigurationFields()
    {
        return new List<ConfigurationField>
            {
                new ConfigurationField() { FieldType = DynamicFieldType.Text, KeyName = XML_URL }
            };
    }

    public override Type GetSortEnumType()
    {
        return typeof(GtfsDataSortBy);
    }

    public override int GetDefaultGroupBy()
    {
        return (int)TransportClipGroupBy.None;
    }

    public override Array GetGroupBySupportedValues()
    {
        return new TransportClipGroupBy[]
        {
            TransportClipGroupBy.None,
            TransportClipGroupBy.Route,
        };
    }

    /// <summary>
    /// No outages are added; the task completes immediately.
    /// </summary>
    protected override Task AddServicesOutagesToDataAsync(RenravoTransportData data, TransportClip transportClip)
    {
        return Task.CompletedTask;
    }

    protected override async Task<RenravoTransportData> GetScheduleData(TransportClip transportClip, IServiceProvider serviceProvider)
    {
        #region get schedule data
        if (string.IsNullOrEmpty(this.XmlUrl))
        {
            return null;
        }
        var now = this.CurrentTime;
        now.AddMinutes(transportClip.MinutesBeforeNextTrips);

        var toAdd = new RenravoTransportData(transportClip);

        // The feed is downloaded again on every schedule request.
        using var xmlStream = await httpClient.GetStreamAsync(this.XmlUrl).ConfigureAwait(false);

        var completeDoc = new XmlDocument();
        // With no resolver, the document does not load DTDs or external entities that it
        // references.
        completeDoc.XmlResolver = null;
        completeDoc.Load(xmlStream);

        var circulations = completeDoc.SelectNodes("//ST_Circulation");

        if (circulations != null)
        {
            // Filters form the outer loop, so routes come out grouped by filter in filter order,
            // then in document order within each filter.
            foreach (var stopFilter in transportClip.StopsFilters)
            {
                foreach (XmlNode circulation in circulations)
                {
                    // Destination is the last dot-separated segment of StationArrival, so a value
                    // "A.B.C" yields "C".
                    var balise = circulation.SelectSingleNode("./StationArrival").InnerText.Split(".").Last();
                    foreach (XmlNode circul in circulation.SelectNodes("./listPoint/ST_PointCirculation"))
                    {
                        if (circul.SelectSingleNode("./PublishId").InnerText == stopFilter)
                        {
                            var DEP = DateTime.ParseExact(circul.SelectSingleNode("./DepartureTime").InnerText, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                            var ARR = DateTime.ParseExact(circul.SelectSingleNode("./ArrivalTime").InnerText, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                            // Only the time of day is kept and joined to the date of now, so a
                            // DepartureTime whose time part is 08:15:00 becomes 08:15 on the
                            // current date whatever date the feed gives.
                            DEP = new DateTime(DateOnly.FromDateTime(now.DateTime), TimeOnly.FromTimeSpan(DEP.TimeOfDay));
                            ARR = new DateTime(DateOnly.FromDateTime(now.DateTime), TimeOnly.FromTimeSpan(ARR.TimeOfDay));

                            var DEPTime = new DateTimeOffset(TimeZoneInfo.ConvertTimeToUtc(DEP, this.TimeZone), TimeSpan.Zero);
                            // Both times become UTC offsets and are subtracted from now, and the
                            // minutes are truncated toward zero by the int cast.
                            var timeToArrive = (int)(new DateTimeOffset(TimeZoneInfo.ConvertTimeToUtc(ARR, this.TimeZone), TimeSpan.Zero) - now).TotalMinutes;

                            var timeToDepart = (int)(DEPTime - now).TotalMinutes;

                            var shouldAdd = true;

                            // Keeps departures from just before now up to the clip's look-ahead;
                            // with MinutesBeforeNextTrips 60 and delaysBuffer 5, a departure 60
                            // minutes away is kept and 61 is dropped, while -4 is kept and -5 is
                            // dropped.
                            if (timeToDepart > transportClip.MinutesBeforeNextTrips || timeToDepart <= -this.delaysBuffer)
                            {
                                shouldAdd = false;
                            }

                            if (shouldAdd)
                            {
                                // The following ST_PointCirculation sibling supplies the next stop
                                // code; at the last point of the list it is null and so is
                                // NextStopCode.
                                var next = circul.NextSibling;
                                var plateform = circul.SelectSingleNode("./VoieStationnement")?.InnerText;
                                var trip = new RenravoTripData()
                                {
                                    ArrivalDateTime = ARR,
                                    ScheduledArrivalDateTime = ARR,
                                    DepartureDateTime = DEP,
                                    ScheduledDepartureDateTime = DEP,

                                    TimeToArrive = timeToArrive,
                                    TimeToDepart = timeToDepart,

                                    Destination = balise,
                                    NextStopCode = next?.SelectSingleNode("./PublishId")?.InnerText,
                                    Platform = plateform
                                };
                                // Route identity comes from the circulation's trainNumber, and
                                // StopNumber records which filter matched.
                                var route = new RenravoRouteData() 
                                {
                                    Id = circulation.SelectSingleNode("./trainNumber")?.InnerText,
                                    RouteLabel = balise,
                                    RouteShortName = circulation.SelectSingleNode("./trainNumber")?.InnerText,
                                    AgencyId = circulation.SelectSingleNode("./IdGamme")?.InnerText,
                                    StopNumber = stopFilter,
                                    Platform = plateform,
                                    Headsign = balise
                                };
                                // Each matching point adds a new route holding one trip, so two
                                // trains at the same stop give two separate routes.
                                toAdd.Routes.Add(route);
                                route.Trips.Add(trip);
                            }
                        }
                    }   
                }
            }
        }
        #endregion

        return toAdd;
    }

    /// <summary>
    /// An empty list is returned regardless of the clip.
    /// </summary>
    protected override Task<List<string>> GetValidRoutesForClip(TransportClip clip)
    {
        return Task.FromResult(new List<string>());
    }

    /// <summary>
    /// Fetches and parses the feed the same way as GetScheduleData, returning null when no URL is
    /// configured.
    /// </summary>
    public override async Task<IEnumerable<IStop>> GetStops(IServiceProvider serviceProvider)
    {
        if (string.IsNullOrEmpty(this.XmlUrl))
        {
            return null;
        }

        using var xmlStream = await httpClient.GetStreamAsync(this.XmlUrl).ConfigureAwait(false);

        var completeDoc = new XmlDocument();
        completeDoc.XmlResolver = null;
        completeDoc.Load(xmlStream);

        // Every PublishId under any stop point is collected, with no date or time filtering.
        var stops = completeDoc.SelectNodes("//ST_PointCirculation/PublishId");

        var hs = new HashSet<string>();

        foreach (XmlNode stop in stops)
        {
            // Empty identifiers are skipped, and the set makes each identifier appear once.
            if (!string.IsNullOrEmpty(stop.InnerText) && !hs.Contains(stop.InnerText))
            {
                hs.Add(stop.InnerText);
            }
        }

        // Each stop carries only its Key; the order follows HashSet enumeration rather than the
        // feed order.
        return hs.Select(s => new Stop { Key = s }).ToList();
    }
}

/// <summary>
/// Empty subclass that fixes the trip type for the provider's generic base.
/// </summary>
public class RenravoRouteData : GtfsRouteData<RenravoTripData>
{
}

/// <summary>
/// Passes the clip to the base so that Routes can be filled per request.
/// </summary>
public class RenravoTransportData : BaseGtfsTransportData<RenravoRouteData, RenravoTripData, GtfsServiceDisruption, GtfsTransportMessage>
{
    public RenravoTransportData(TransportClip clip) : base(clip)
    {
    }
}

public class RenravoTripData : GtfsTripData
{
}
