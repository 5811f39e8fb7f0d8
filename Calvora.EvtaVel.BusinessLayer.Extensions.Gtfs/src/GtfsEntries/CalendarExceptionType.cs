/*
 * Exception types for calendar dates: a service is added (1) or removed (2).
 */
namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries;

public enum CalendarExceptionType
{
    Add = 1,
    Remove = 2
}
