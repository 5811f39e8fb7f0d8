/*
 * Declares the stop and route shapes that Stop and Route implement, plus the enums that classify a
 * transport message and what its targets point at.
 */
using System.Collections.Generic;

namespace Calvora.EvtaVel.Data.Transport
{
    public interface IStop
    {
        string Key { get; set; }
        string Code { get; set; }
        string StopNumber { get; set; }
        string RouteNumber { get; set; }
        string RouteName { get; set; }
        string HeadingName { get; set; }
        string PidNumber { get; set; }
        string StopName { get; set; }
    }

    public interface IRoute
    {
        string Key { get; set; }
        string RouteNumber { get; set; }
        string RouteName { get; set; }
        string Direction { get; set; }
        /// <summary>
        /// Route.ToString lists all of these after the single Direction, joined by commas.
        /// </summary>
        List<string> Directions { get; set; }
    }

    public enum TransportMessageItemType
    {
        Regular,
        Urgent,
        Promotion
    }

    /// <summary>
    /// What a transport message targets.
    /// </summary>
    public enum TransportMessageItemTargetType
    {
        All,
        Group,
        Stop,
        Route
    }
}
