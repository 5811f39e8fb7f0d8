namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs;

/// <summary>
/// A GTFS clip's GroupBy read as flags: by route, by headsign, and the whole service day instead
/// of the clip's time window.
/// </summary>
[System.Flags]
public enum TransportClipGroupByFlags
{
    GroupByRoute = 1,
    GroupByHeadsign = 2,
    ConsiderTime = 4,
}
