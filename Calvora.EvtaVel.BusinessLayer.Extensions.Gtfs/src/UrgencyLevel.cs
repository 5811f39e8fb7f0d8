namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs;

/// <summary>
/// Urgency of a GTFS service disruption; no level is named by the feeds this provider reads.
/// </summary>
public enum UrgencyLevel
{
}
