/*
 * Choices for grouping routes, either by direction or by headsign.
 */
namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs
{
    public enum GroupRoutesBy
    {
        Direction,
        Headsign,
    }
}
