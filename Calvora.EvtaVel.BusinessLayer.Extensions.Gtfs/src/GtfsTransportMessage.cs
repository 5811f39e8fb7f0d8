using Calvora.EvtaVel.Data.Transport;
using TransitRealtime;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs;

/// <summary>
/// GTFS transport message, aligned with the GTFS Realtime Alert entity
/// (https://gtfs-realtime-bindings.readthedocs.io/en/latest/Realtime/Alert.html).
/// </summary>
public class GtfsTransportMessage : TransportMessage
{
    /// <summary>
    /// Gets or sets the cause of the alert, per gtfs
    /// </summary>
    public Alert.Cause Cause { get; set; } = Alert.Cause.UNKNOWN_CAUSE;

    /// <summary>
    /// Gets or sets the effect of the alert, per gtfs
    /// </summary>
    public Alert.Effect Effect { get; set; } = Alert.Effect.UNKNOWN_EFFECT;

    /// <summary>
    /// Gets or sets the severity level of the alert, per gtfs
    /// </summary>
    public Alert.SeverityLevel SeverityLevel { get; set; } = Alert.SeverityLevel.UNKNOWN_SEVERITY;
}
