/*
 * Models one feed trip and expands it into per-stop occurrences for a given day, merging the
 * schedule with realtime data. Stop times and optional frequency windows are added first. Adding
 * the first frequency rewrites the stop times as offsets from the first arrival, so each frequency
 * run can add them to its own start. CalculateTimesForDay picks the trip updates and vehicle
 * positions for the day. CalculateTimesForFrequency then walks the stop times once per run,
 * carrying delays from stop to stop and building GtfsTripOccurence objects. Clone copies the trip,
 * optionally retimed from realtime trip properties, and Timezone, set through SetTimezone, anchors
 * every computed time.
 */
using CsvHelper.Configuration.Attributes;
using System.Linq;
using TransitRealtime;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries;

public class GtfsTripsEntry
{
    /// <summary>
    /// Kept in insertion order and never sorted here; the calculations treat index 0 as the first
    /// stop and the last element as the end of the trip.
    /// </summary>
    private readonly List<GtfsStopTimesEntry> stopTimes = [];
    /// <summary>
    /// A non-empty list makes the trip headway-based, and each entry is a window whose runs are
    /// generated in CalculateTimesForDay.
    /// </summary>
    private readonly List<GtfsFrequenciesEntry> frequencies = [];

    public GtfsRoutesEntry? Route { get; set; }
    public GtfsCalendarEntry? Calendar { get; set; }
    /// <summary>
    /// Reads through Route with a null-forgiving operator, so Route must be set before this is
    /// read; ServiceId below needs Calendar in the same way.
    /// </summary>
    public string? RouteId => Route!.RouteId;
    public string? ServiceId => Calendar!.ServiceId;
    public string? TripId { get; set; }
    public byte? DirectionId { get; set; }
    public int? WheelchairAccessible { get; set; }
    public int? BikesAllowed { get; set; }
    public List<TranslationValue> TripHeadsign { get; set; } = [];
    public List<TranslationValue> TripShortName { get; set; } = [];
    public string? NoteFr { get; set; }
    public string? NoteEn { get; set; }
    /// <summary>
    /// Read-only view of the private list; entries are added through AddStopTime.
    /// </summary>
    public IEnumerable<GtfsStopTimesEntry> StopTimes => stopTimes;
    public DateTime SpecificDate { get; set; }
    private bool isFrequencyBased => frequencies.Count > 0;
    [CsvHelper.Configuration.Attributes.Ignore]
    public TimeZoneInfo Timezone { get; private set; } = TimeZoneInfo.Local;

    public bool LastTripOfSchedule { get; set; }

    public IEnumerable<GtfsTripOccurence> GetStopTimes(DateTime day, string? stopId)
    {
        return CalculateTimesForDay(day, stopId);
    }

    /// <summary>
    /// Appends the entry as it is. Stop times added after the first frequency are not turned into
    /// offsets, so every stop time must be added before any frequency.
    /// </summary>
    public void AddStopTime(GtfsStopTimesEntry stopTime)
    {
        stopTimes.Add(stopTime);
    }

    public void AddFrequency(GtfsFrequenciesEntry frequency)
    {
        // Only the first frequency triggers the conversion, so the offsets are computed once
        // however many windows follow.
        if (frequencies.Count == 0)
        {
            CalculateRelativeStopTimes();
        }
        frequencies.Add(frequency);
    }

    /// <summary>
    /// Rewrites stop times in place as offsets. Later arrivals and later departures are both
    /// measured from the first arrival. The first stop gets zero arrival and its
    /// dwell as departure, so 08:00/08:02 becomes 00:00/00:02. Does nothing when the first stop
    /// lacks either time.
    /// </summary>
    private void CalculateRelativeStopTimes()
    {
        if (stopTimes.Count == 0 || stopTimes[0].BaseArrivalTime == null || stopTimes[0].BaseDepartureTime == null)
        {
            return;
        }

        if (stopTimes.Count >= 2)
        {
            TimeSpan lastArrival = (TimeSpan)stopTimes[0].BaseArrivalTime!;

            for (int i = 1; i < stopTimes.Count; i++)
            {
                GtfsStopTimesEntry stopTime = stopTimes[i];

                if (stopTime.BaseArrivalTime != null)
                {
                    stopTime.BaseArrivalTime = ((TimeSpan)stopTime.BaseArrivalTime).Subtract(lastArrival);
                }

                if (stopTime.BaseDepartureTime != null)
                {
                    stopTime.BaseDepartureTime = ((TimeSpan)stopTime.BaseDepartureTime).Subtract(lastArrival);
                }
            }
        }
        // Runs before the arrival is zeroed, because the dwell is the departure minus the original
        // arrival; swapping these two lines would leave the departure unchanged.
        stopTimes[0].BaseDepartureTime = ((TimeSpan)stopTimes[0].BaseDepartureTime!).Subtract((TimeSpan)stopTimes[0].BaseArrivalTime!);
        stopTimes[0].BaseArrivalTime = TimeSpan.Zero;
    }

    /// <summary>
    /// The copy shares Route, Calendar, Stops and the headsign and short-name lists, but gets its
    /// own TripUpdates and Vehicles lists. Without tripProperties it reuses the stop time objects
    /// and frequencies. With them it sets the new TripId and passes each stop time through that
    /// entry's own Clone with a start-time shift.
    /// </summary>
    public GtfsTripsEntry Clone(TripUpdate.TripProperties? tripProperties = null)
    {
        GtfsTripsEntry clone = new()
        {
            DirectionId = DirectionId,
            Route = Route,
            Calendar = Calendar,
            Stops = Stops,
            TripHeadsign = TripHeadsign,
            TripId = TripId,
            TripShortName = TripShortName,
            WheelchairAccessible = WheelchairAccessible,
            BikesAllowed = BikesAllowed,
            Timezone = Timezone,
            NoteEn = NoteEn,
            NoteFr = NoteFr,
            LastTripOfSchedule = LastTripOfSchedule,
            TripUpdates = TripUpdates.ToList(),
            Vehicles = Vehicles.ToList(),
        };

        if (tripProperties == null)
        {
            foreach (GtfsStopTimesEntry stopTime in stopTimes)
            {
                clone.AddStopTime(stopTime);
            }

            // Re-adding frequencies runs the offset conversion again on the shared stop times;
            // this changes nothing, since their first arrival is already zero. Schedule-based
            // trips add no frequency, so their times stay absolute.
            foreach (GtfsFrequenciesEntry frequency in frequencies)
            {
                clone.AddFrequency(frequency);
            }

            return clone;
        }

        // This branch copies no frequencies, so the clone computes its times as a schedule-based
        // trip.
        clone.TripId = tripProperties.TripId;

        TimeSpan? adjustment = null;
        TimeSpan realStartTime = TimeSpan.Zero;
        foreach (GtfsStopTimesEntry stopTime in stopTimes)
        {
            bool isInserted = false;
            // Only the stop sharing the first stop's sequence is marked inserted and sets the
            // adjustment, and TryParse runs only for it. The adjustment and parsed start then
            // carry to every later stop. Example: a StartTime of 08:15:00 and a first departure of
            // 08:00 give an adjustment of 00:15. If the text does not parse, realStartTime is left
            // at zero and the adjustment stays null.
            if (stopTime.StopSequence == stopTimes.First().StopSequence && TimeSpan.TryParse(tripProperties.StartTime, out realStartTime))
            {
                isInserted = true;
                // Prefers the departure and falls back to the arrival; the result is null when the
                // first stop has neither.
                adjustment = stopTime.BaseDepartureTime != null ? realStartTime - (stopTime.BaseDepartureTime ?? TimeSpan.Zero) : stopTime.BaseArrivalTime != null ? realStartTime - (stopTime.BaseArrivalTime ?? TimeSpan.Zero) : null;
            }
            clone.AddStopTime(stopTime.Clone(clone, realStartTime, adjustment, isInserted));
        }

        return clone;
    }

    /// <summary>
    /// Returns occurrences grouped by frequency window, then by run, then by stop order, using only
    /// the updates and vehicles chosen for the given day.
    /// </summary>
    public List<GtfsTripOccurence> CalculateTimesForDay(DateTime day, string? stopId = null)
    {
        List<GtfsTripOccurence> list = [];
        if (isFrequencyBased)
        {
            foreach (GtfsFrequenciesEntry frequency in frequencies)
            {
                // Window times are added to the day's midnight, so a window past 24:00 lands on
                // the next calendar date.
                DateTime start = day.Date.Add(frequency.StartTime);
                DateTime end = day.Date.Add(frequency.EndTime);
                // Each run's update and vehicle are matched by a start time equal to that run's
                // start.
                // The loop runs at least once, so a window whose end is not after its start still
                // yields one run. HeadwaySecs must be set and above zero. 06:00–07:00 every 600 s
                // gives runs from 06:00 through 06:50.
                do
                {
                    // This run's offset from midnight, compared with each update's converted
                    // StartTime; an update whose start matches no run is never used.
                    TimeSpan runStart = start - day.Date;
                    TripUpdate? tripUpdate = GetTripUpdateForDay(day)
                        .Where(t => GtfsTimeConverter.ConvertFromString(t.Trip.StartTime) == runStart)
                        .FirstOrDefault();
                    VehiclePosition? vehicle = GetVehicleForDay(day)
                        .Where(t => GtfsTimeConverter.ConvertFromString(t.Trip.StartTime) == runStart)
                        .FirstOrDefault();
                    CalculateTimesForFrequency(ref list, start, tripUpdate, stopId, frequency, vehicle);
                    start = start.AddSeconds((int)frequency.HeadwaySecs!);
                } while (start < end);
            }
        }
        else
        {
            // Schedule-based trips take the first update and vehicle of the day whatever their
            // start time, and their times count from that day's midnight.
            TripUpdate? tripUpdate = GetTripUpdateForDay(day)
                .FirstOrDefault();
            VehiclePosition? vehicle = GetVehicleForDay(day)
                .FirstOrDefault();
            CalculateTimesForFrequency(ref list, day.Date, tripUpdate, stopId, null, vehicle);
        }
        return list;
    }

    /// <summary>
    /// Emits one occurrence for each stop time that has both base times, for the run starting at
    /// referenceStart. A stop lacking either time yields nothing and leaves the carried delays
    /// untouched. Delays are in seconds and carry from stop to stop, so a stop without its own
    /// update inherits the previous stop's delay.
    /// </summary>
    private void CalculateTimesForFrequency(ref List<GtfsTripOccurence> list, DateTime referenceStart, TripUpdate? tripUpdate = null, string? stopId = null, GtfsFrequenciesEntry? frequency = null, VehiclePosition? vehicle = null)
    {
        // Applies the GTFS rule that times count from noon minus 12 hours: local noon of the
        // reference goes to UTC, loses 12 hours and is shown in Timezone. On most days this equals
        // local midnight plus the run start. On a day when clocks jump forward an hour, the start
        // becomes 23:00 of the previous day, so a 12:00 stop time still lands at local noon.
        DateTimeOffset start = TimeZoneInfo.ConvertTime(new DateTimeOffset(TimeZoneInfo.ConvertTimeToUtc(referenceStart.AddHours(12), Timezone).AddHours(-12), TimeSpan.Zero), Timezone);
        int arrivalDelay = 0;
        int departureDelay = 0;
        // Null until a stop has a SCHEDULED update; once true it stays true for later stops unless
        // a NO_DATA update sets it to false.
        bool? isLive = default;
        List<GtfsTripOccurence> interList = [];
        // Set by any SCHEDULED update and copied at the end to every occurrence of the run,
        // including stops before that update.
        bool mightBeLive = false;
        // Trip-level relationships apply to every stop of the run.
        bool isCancelled = tripUpdate?.Trip?.schedule_relationship == TripDescriptor.ScheduleRelationship.Canceled;
        bool isDuplicated = tripUpdate?.Trip?.schedule_relationship == TripDescriptor.ScheduleRelationship.Duplicated;
        for (int i = 0; i < stopTimes.Count; ++i)
        {
            bool isSkipped = false;
            GtfsStopTimesEntry stopTime = stopTimes[i];
            if (stopTime.BaseDepartureTime != null && stopTime.BaseArrivalTime != null)
            {
                TripUpdate.StopTimeUpdate? stopTimeUpdate = null;
                if (tripUpdate != null)
                {
                    stopTimeUpdate = GetStopTimeUpdate(tripUpdate, stopTime);
                }
                // This is the dwell at the stop, and a positive dwell lets a late vehicle recover.
                // Example: a carried departure delay of 120 s at a stop with 60 s of dwell drops
                // to 60 s, and it never goes below zero.
                TimeSpan backwardAdjustment = stopTime.BaseDepartureTime != null && stopTime.BaseArrivalTime != null ? (TimeSpan)stopTime.BaseDepartureTime - (TimeSpan)stopTime.BaseArrivalTime : TimeSpan.Zero;
                if (backwardAdjustment.TotalSeconds > 0)
                {
                    departureDelay = departureDelay - (int)backwardAdjustment.TotalSeconds;
                    if (departureDelay < 0) departureDelay = 0;
                }
                if (stopTimeUpdate != null)
                {
                    switch (stopTimeUpdate.schedule_relationship)
                    {
                        case TripUpdate.StopTimeUpdate.ScheduleRelationship.SCHEDULED:
                            isLive = true;
                            mightBeLive = true;
                            if (stopTimeUpdate.Arrival != null)
                            {
                                // Scheduled times are passed in UTC so they can be compared with
                                // absolute event times.
                                arrivalDelay = GetDelayForStopEvent(start.Add((TimeSpan)stopTime.BaseArrivalTime!).UtcDateTime, stopTimeUpdate.Arrival);
                                // With a dwell the departure counts as on time until a departure
                                // event says otherwise; without one it follows the arrival delay.
                                departureDelay = backwardAdjustment.TotalSeconds > 0 ? 0 : arrivalDelay;
                            }
                            if (stopTimeUpdate.Departure != null)
                            {
                                departureDelay = GetDelayForStopEvent(start.Add((TimeSpan)stopTime.BaseDepartureTime!).UtcDateTime, stopTimeUpdate.Departure);
                            }

                            // Either delay above 43200 s (12 hours) resets both delays to zero;
                            // negative delays pass unchanged.
                            if (arrivalDelay > 43200 || departureDelay > 43200)
                            {
                                arrivalDelay = 0;
                                departureDelay = 0;
                            }
                            break;
                        // A skipped stop still gets an occurrence, with its delays left as
                        // carried; any relationship not listed leaves the state unchanged.
                        case TripUpdate.StopTimeUpdate.ScheduleRelationship.SKIPPED:
                            isSkipped = true;
                            break;
                        case TripUpdate.StopTimeUpdate.ScheduleRelationship.NO_DATA:
                            isLive = false;
                            arrivalDelay = 0;
                            departureDelay = 0;
                            break;
                    }
                }

                // The filter applies to output only; delays are still computed at every stop, so a
                // requested stop inherits delays from earlier ones.
                bool createOccurence = stopId == null || stopTime.StopId == stopId;

                DateTimeOffset stopTimeArrivalTime = start.Add((TimeSpan)stopTime.BaseArrivalTime!).Add(TimeSpan.FromSeconds(arrivalDelay));
                DateTimeOffset stopTimeDepartureTime = start.Add((TimeSpan)stopTime.BaseDepartureTime!).Add(TimeSpan.FromSeconds(departureDelay));

                // Keeps the departure no earlier than the arrival by raising the departure delay.
                // Example: scheduled 08:00/08:01 with an arrival delay of 180 s and a departure
                // delay of 0 gives 08:03/08:01. The 120 s gap makes the departure delay 120 and
                // the departure 08:03.
                if (stopTimeArrivalTime > stopTimeDepartureTime)
                {
                    TimeSpan difference = stopTimeArrivalTime.Subtract(stopTimeDepartureTime);
                    departureDelay += (int)difference.TotalSeconds;
                    stopTimeDepartureTime = start.Add((TimeSpan)stopTime.BaseDepartureTime!).Add(TimeSpan.FromSeconds(departureDelay));
                }

                if (createOccurence)
                {
                    // The next stop is simply the next list entry, even if that entry lacks base
                    // times.
                    GtfsStopTimesEntry? nextStopTime = i + 1 < stopTimes.Count ? stopTimes[i + 1] : null;
                    GtfsTripOccurence occur = new(this, stopTime)
                    {
                        IsLive = isLive == true,
                        ArrivalDelay = arrivalDelay,
                        ArrivalTime = stopTimeArrivalTime,
                        DepartureDelay = departureDelay,
                        DepartureTime = stopTimeDepartureTime,
                        ScheduledArrivalTime = start.Add((TimeSpan)stopTime.BaseArrivalTime!),
                        ScheduledDepartureTime = start.Add((TimeSpan)stopTime.BaseDepartureTime!),
                        Frequency = frequency?.HeadwaySecs ?? 0,
                        Vehicle = vehicle,
                        NextStopName = nextStopTime?.Stop?.StopName?.FirstOrDefault().Value,
                        NextStopCode = nextStopTime?.Stop?.StopCode?.FirstOrDefault().Value,
                        IsCancelled = isCancelled,
                        IsDuplicate = isDuplicated,
                        IsSkipped = isSkipped,
                        LastTripOfSchedule = stopTime.LastTripOfSchedule,
                        FirstStopOfTrip = i == 0,
                        StopSequence = stopTime.StopSequence,
                        TripLastStopSequence = stopTimes.Last().StopSequence,
                    };
                    interList.Add(occur);
                }

                // After a stop with dwell, its departure delay becomes the arrival delay carried
                // to the next stop, so time lost or recovered here propagates.
                if (backwardAdjustment.TotalSeconds > 0)
                {
                    arrivalDelay = departureDelay;
                }
            }

        }
        if (mightBeLive)
        {
            interList.ForEach(t => t.MightBeLive = true);
        }
        list.AddRange(interList);
    }

    /// <summary>
    /// Should be called before computing times, since the zone decides how service-day times map to
    /// instants.
    /// </summary>
    public void SetTimezone(TimeZoneInfo timezone)
    {
        Timezone = timezone;
    }

    /// <summary>
    /// Prefers an update that matches both stop sequence and stop id, and otherwise takes one
    /// matching either. It returns the first match in feed order, or null.
    /// </summary>
    private TripUpdate.StopTimeUpdate? GetStopTimeUpdate(TripUpdate tripUpdate, GtfsStopTimesEntry gtfsStopTimesEntry)
    {
        List<TripUpdate.StopTimeUpdate> stopTimeUpdates = tripUpdate.StopTimeUpdates.Where(s => s.StopSequence == gtfsStopTimesEntry.StopSequence && s.StopId == gtfsStopTimesEntry.StopId).ToList();
        if (stopTimeUpdates.Count == 0)
        {
            stopTimeUpdates = tripUpdate.StopTimeUpdates.Where(s => s.StopSequence == gtfsStopTimesEntry.StopSequence || s.StopId == gtfsStopTimesEntry.StopId).ToList();
        }
        return stopTimeUpdates.FirstOrDefault();
    }

    /// <summary>
    /// Keeps updates whose StartDate falls on the day, and falls back to undated updates only if
    /// there are none. An update dated for another day is never returned, and the list is empty
    /// when nothing matches.
    /// </summary>
    private List<TripUpdate> GetTripUpdateForDay(DateTime day)
    {
        List<TripUpdate> tripUpdates = TripUpdates.Where(t => !string.IsNullOrEmpty(t.Trip.StartDate) ? GtfsDateTimeConverter.ConvertFromString(t.Trip.StartDate).Date == day.Date : false).ToList();

        if (tripUpdates.Count == 0)
        {
            tripUpdates = TripUpdates.Where(t => string.IsNullOrEmpty(t.Trip.StartDate)).ToList();
        }

        return tripUpdates;
    }

    /// <summary>
    /// Uses the same day selection as GetTripUpdateForDay, applied to vehicle positions.
    /// </summary>
    private List<VehiclePosition> GetVehicleForDay(DateTime day)
    {
        List<VehiclePosition> vehicles = Vehicles.Where(t => !string.IsNullOrEmpty(t.Trip.StartDate) ? GtfsDateTimeConverter.ConvertFromString(t.Trip.StartDate).Date == day.Date : false).ToList();

        if (vehicles.Count == 0)
        {
            vehicles = Vehicles.Where(t => string.IsNullOrEmpty(t.Trip.StartDate)).ToList();
        }

        return vehicles;
    }

    /// <summary>
    /// An absolute event time above zero takes precedence over the Delay field. Example: a
    /// scheduled time of 12:00:00 UTC and an event time of 12:02:30 UTC give 150. Otherwise Delay
    /// is returned as given.
    /// </summary>
    private int GetDelayForStopEvent(DateTime scheduledDateTime, TripUpdate.StopTimeEvent stopTimeEvent)
    {
        if (stopTimeEvent.Time > 0)
        {
            return (int)Math.Round((DateTimeOffset.FromUnixTimeSeconds(stopTimeEvent.Time) - scheduledDateTime).TotalSeconds);
        }
        return stopTimeEvent.Delay;
    }

    /// <summary>
    /// Shared by reference with clones.
    /// </summary>
    public List<string> Stops { get; set; } = [];

    /// <summary>
    /// Realtime updates filtered per day by GetTripUpdateForDay; clones receive a new list holding
    /// the same updates.
    /// </summary>
    public List<TripUpdate> TripUpdates { get; set; } = [];

    public List<VehiclePosition> Vehicles { get; set; } = [];
}
