/*
 * Signals the maintenance-period check as an event with no subtype.
 */
namespace Calvora.EvtaVel.Iwatch.Events;

public class IsInMaintenancePeriodEvent : IWatchEvent
{
    public static string EventType = "IsInMaintenancePeriod";

    public IsInMaintenancePeriodEvent() : base(EventType, null)
    {
    }
}
