using System;
using System.Threading.Tasks;
using Calvora.Common.Logging;

namespace Calvora.EvtaVel.Iclient.Common;

/// <summary>
/// Installs new versions of the player.
/// </summary>
public interface IVersionUpdater
{
    /// <summary>
    /// True while an upgrade is scheduled.
    /// </summary>
    bool IsScheduled { get; }

    Task StartAsync(ICalvoraLogger logger, IInternalCommunicationClient communicationClient);

    /// <summary>
    /// Schedules an upgrade, not before notBefore when given.
    /// </summary>
    Task ScheduleUdateAsync(DateTimeOffset? notBefore = null);
}
