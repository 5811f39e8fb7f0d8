/*
 * Vehicle wheelchair accessibility, using GTFS Realtime codes 0 to 3.
 */
namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries
{
    public enum WheelchairAccessible
    {
        NoValue = 0,
        Unknown = 1,
        Available = 2,
        NotAvailable = 3,
    }
}
