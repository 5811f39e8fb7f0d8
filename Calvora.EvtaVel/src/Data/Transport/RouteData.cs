/*
 * Groups the trips of one route at a stop with a label and sort order, and exposes the first five
 * trips as fixed properties.
 */
namespace Calvora.EvtaVel.Data.Transport;

public class RouteData<RouteIdType, TripType> where TripType : class
{
    #region Properties
    public RouteIdType Id { get; set; }
    public virtual List<TripType> Trips { get; set; } = new List<TripType>();
    public string RouteLabel { get; set; }
    public string StopNumber { get; set; }
    public int SortOrder { get; set; }

    /// <summary>
    /// Each TripN yields null when fewer than N trips exist, since TripType is a reference type.
    /// </summary>
    public TripType Trip1 { get { return Trips.Count > 0 ? Trips[0] : default(TripType); } }
    public TripType Trip2 { get { return Trips.Count > 1 ? Trips[1] : default(TripType); } }
    public TripType Trip3 { get { return Trips.Count > 2 ? Trips[2] : default(TripType); } }
    public TripType Trip4 { get { return Trips.Count > 3 ? Trips[3] : default(TripType); } }
    public TripType Trip5 { get { return Trips.Count > 4 ? Trips[4] : default(TripType); } }
    #endregion
}
