/*
 * Sends entity-change signals to a list of numeric ids, optionally with a parent, last update and
 * related typed identifiers. It also sends maintenance notices lasting a given duration and
 * information requests to one player.
 */
using Calvora.Common;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Common
{
    public interface IUpdateSignalNotifierService
    {
        Task SendSignalAsync(IEnumerable<long> listOfIds, string entityName, object entityIdentifier, string parentName = null, object parentIdentifier = null, DateTimeOffset? lastUpdateTicks = default, List<TypeNameWithIdentifier> related = null);
        Task SendMaintenanceSignalAsync(TimeSpan duration);
        Task SendPlayerInfoRequest(long playerId, bool requestFullResolutionScreenshot = false);
    }
}
