/*
 * Orders in which GTFS data listings can be sorted, including feed order.
 */
namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs;

public enum GtfsDataSortBy
{
    ArrivalTime,
    Key,
    DepartureTime,
    Destination,
    FeedSortOrder,
}
