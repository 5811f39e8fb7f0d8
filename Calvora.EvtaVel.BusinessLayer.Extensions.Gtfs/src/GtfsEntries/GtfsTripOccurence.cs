/*
 * Holds one stop of one run of a trip on a given day, as built by GtfsTripsEntry. The trip and
 * stop time are fixed at construction, and everything else is set afterwards. That covers realtime
 * and scheduled arrival and departure, delays in seconds and the headway, which is zero for
 * schedule-based trips. It also covers the vehicle, the next stop's name and code, and flags for
 * live, cancelled, duplicated and skipped status and the stop's place in the trip.
 */
using TransitRealtime;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries;

public class GtfsTripOccurence(GtfsTripsEntry trip, GtfsStopTimesEntry stopTime)
{
    public GtfsTripsEntry Trip { get; } = trip;
    public GtfsStopTimesEntry StopTime { get; } = stopTime;

    public DateTimeOffset ArrivalTime { get; set; }
    public DateTimeOffset DepartureTime { get; set; }
    public DateTimeOffset ScheduledArrivalTime { get; set; }
    public DateTimeOffset ScheduledDepartureTime { get; set; }
    public bool IsLive { get; set; }
    public bool MightBeLive { get; set; }
    public int DepartureDelay { get; set; }
    public int ArrivalDelay { get; set; }
    public int Frequency { get; set; }
    public VehiclePosition? Vehicle { get; set; }
    public string? NextStopName { get; set; }
    public string? NextStopCode { get; set; }
    public bool IsCancelled { get; set; }
    public bool IsDuplicate { get; set; }
    public bool IsSkipped { get; set; }
    public bool LastTripOfSchedule { get; set; }
    public bool FirstStopOfTrip { get; set; }
    public int StopSequence { get; set; }
    public int TripLastStopSequence { get; set; }
}
