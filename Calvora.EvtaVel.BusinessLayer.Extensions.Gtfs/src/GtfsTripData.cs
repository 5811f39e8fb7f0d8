using Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries;
using Calvora.EvtaVel.Data.Transport;
using System;
using System.Collections.Generic;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs;

/// <summary>
/// One departure of a trip at a stop. It is bound to GtfsRouteData&lt;GtfsTripData&gt;, so route
/// and trip types refer to each other, and changing one generic argument means changing both. The
/// three time strings use DateTimeFormat when set and fall back to "HH:mm" when it is null. For
/// example, 14:05:30 shows as "14:05" and the seconds are dropped.
/// </summary>
public class GtfsTripData : TripData<string, GtfsRouteData<GtfsTripData>>
{
    #region Public Properties

    /// <summary>
    /// How much time in seconds left until vehicle departs.
    /// </summary>
    public int TimeToDepart { get; set; }

    /// <summary>
    /// Gets or sets the scheduled arrival date time.
    /// </summary>
    /// <value>
    /// The scheduled arrival date time.
    /// </value>
    public DateTime ScheduledArrivalDateTime { get; set; }

    /// <summary>
    /// Gets or sets the departure date time.
    /// </summary>
    /// <value>
    /// The departure date time.
    /// </value>
    public DateTime DepartureDateTime { get; set; }

    /// <summary>
    /// Gets or sets the date and time of the scheduled departure.
    /// </summary>
    /// <value>
    /// The scheduled departure date time.
    /// </value>
    public DateTime ScheduledDepartureDateTime { get; set; }

    /// <summary>
    /// Gets the departure time in configured time format ex: HH:mm.
    /// </summary>
    /// <value>
    /// The departure time.
    /// </value>
    public string DepartureTime => DepartureDateTime.ToString(DateTimeFormat ?? "HH:mm");

    /// <summary>
    /// Gets the scheduled departure time in configured time format ex: HH:mm.
    /// </summary>
    /// <value>
    /// The scheduled departure time.
    /// </value>
    public string ScheduledDepartureTime => ScheduledDepartureDateTime.ToString(DateTimeFormat ?? "HH:mm");

    /// <summary>
    /// Gets the scheduled arrival date time.
    /// </summary>
    /// <value>
    /// The scheduled arrival date time.
    /// </value>
    public string ScheduledArrivalTime => ScheduledArrivalDateTime.ToString(DateTimeFormat ?? "HH:mm");

    /// <summary>
    /// Gets the departure delay.
    /// </summary>
    /// <value>
    /// The departure delay.
    /// </value>
    public int DepartureDelay { get; set; }

    /// <summary>
    /// Gets the frequency of service (in seconds) when frequency-based.
    /// </summary>
    public int Frequency { get; set; }

    /// <summary>
    /// Gets the wheelchair acessibility.
    /// </summary>
    /// <value>
    /// The wheelchair acessibility.
    /// </value>
    public int WheelchairAccessible { get; set; }

    /// <summary>
    /// Gets the bike acessibility.
    /// </summary>
    /// <value>
    /// The bike acessibility.
    /// </value>
    public int BikesAllowed { get; set; }

    /// <summary>
    /// Gets the frequency of service in minutes.
    /// </summary>
    /// <value>
    /// The frequency minutes.
    /// </value>
    public double FrequencyMinutes
    {
        // Frequency is stored in whole seconds and minutes are derived from it. For example, 90 s
        // gives 1.5 min.
        get => Frequency / 60d;
        // Rounds to the nearest whole second, with exact midpoints going to the even value, which
        // is the default of Math.Round. For example, 1.508 min becomes 90.48 s and is stored as
        // 90. Values above about 35,791,394 minutes exceed Int32 and make Convert.ToInt32 throw.
        set => Frequency = Convert.ToInt32(Math.Round(value * 60));
    }

    /// <summary>
    /// Gets or sets the direction id.
    /// </summary>
    /// <value>
    /// The direction id.
    /// </value>
    public int? DirectionId { get; set; }

    /// <summary>
    /// Gets or sets the trip short name.
    /// </summary>
    /// <value>
    /// The trip short name.
    /// </value>
    public string TripShortName { get; set; }

    /// <summary>
    /// Gets or sets the route short name.
    /// </summary>
    /// <value>
    /// The route short name.
    /// </value>
    public string RouteShortName { get; set; }

    /// <summary>
    /// Gets or sets the name of the next stop.
    /// </summary>
    /// <value>
    /// The name of the next stop.
    /// </value>
    public string NextStopName { get; set; }

    /// <summary>
    /// Gets or sets the code of the next stop.
    /// </summary>
    /// <value>
    /// The code of the next stop.
    /// </value>
    public string NextStopCode { get; set; }

    /// <summary>
    /// Gets or sets a bool value whether the trip is cancelled or not.
    /// </summary>
    /// <value>
    /// The boolean value whether the trip is cancelled or not.
    /// </value>
    public bool IsCancelled { get; set; }

    /// <summary>
    /// Gets or sets a bool value whether the trip is skipped or not.
    /// </summary>
    /// <value>
    /// The boolean value whether the trip is skipped or not.
    /// </value>
    public bool IsSkipped { get; set; }

    /// <summary>
    /// Gets or sets a bool value whether the trip is duplicated or not.
    /// </summary>
    /// <value>
    /// The boolean value whether the trip is duplicated or not.
    /// </value>
    public bool IsDuplicated { get; set; }

    /// <summary>
    /// Gets a bool value whether the vehicle is going to leave in 5 minutes.
    /// </summary>
    /// <value>
    /// The boolean value whether the vehicle is going to leave in 5 minutes.
    /// </value>
    public bool HaveToGo => TimeToArrive < 5;

    /// <summary>
    /// The translation lists start empty rather than null, so callers can add to them or enumerate
    /// them without null checks. The lists on GtfsRouteData have no such guarantee.
    /// </summary>
    public List<TranslationValue> TripShortNameTranslations { get; set; } = new();

    public List<TranslationValue> RouteShortNameTranslations { get; set; } = new();

    public List<TranslationValue> DestinationTranslations { get; set; } = new();

    public List<TranslationValue> HeadsignTranslations { get; set; } = new();

    public List<TranslationValue> RouteLabelTranslations { get; set; } = new();
    public List<TranslationValue> PlatformTranslations { get; set; } = new();

    /// <summary>
    /// Gets or sets the stop sequence.
    /// </summary>
    /// <value>
    /// The stop sequence.
    /// </value>
    public int StopSequence { get; set; }

    /// <summary>
    /// Gets or sets the vehicle details such as bikes allowed and wheelchair accessible.
    /// </summary>
    /// <value>
    /// An instance of <see cref="GtfsVehicle"/>.
    /// </value>
    public GtfsVehicle Vehicle { get; set; }

    #endregion Public Properties
}
