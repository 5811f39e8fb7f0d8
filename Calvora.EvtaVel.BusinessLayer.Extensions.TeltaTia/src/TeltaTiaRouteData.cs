namespace Calvora.EvtaVel.BusinessLayer.Extensions.TeltaTia;

using Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs;

/// <summary>
/// Route record holding TeltaTiaTripData trips; Wing stays null until set.
/// </summary>
public class TeltaTiaRouteData : GtfsRouteData<TeltaTiaTripData>
{
    public string Wing { get; set; }
}
