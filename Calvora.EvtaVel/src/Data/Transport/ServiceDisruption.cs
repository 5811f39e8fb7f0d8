/*
 * Describes one disruption notice: affected routes, stops and weekdays, a French and English title
 * and text, a validity window and an urgency level.
 */
namespace Calvora.EvtaVel.Data.Transport;

public class ServiceDisruption<RouteIdType, UrgencyLevelType> where UrgencyLevelType : struct, IConvertible
{
    #region Properties
    public List<RouteIdType> AffectedRoutes = new List<RouteIdType>();
    public List<string> AffectedStops = new List<string>();
    public List<DayOfWeek> AffectedDaysOfWeek { get; set; } = new List<DayOfWeek>();
    public string TitleFr { get; set; }
    public string TitleEn { get; set; }
    public string MessageFr { get; set; }
    public string MessageEn { get; set; }
    public DateTimeOffset ValidFrom { get; set; }
    public DateTimeOffset? ValidTo { get; set; }
    /// <summary>
    /// The struct, IConvertible constraint admits enums and primitive numbers as urgency types.
    /// </summary>
    public UrgencyLevelType UrgencyLevel { get; set; }
    #endregion
}
