/*
 * Adds a player-information request, which by default does not ask for a full-resolution
 * screenshot. It also adds a log-sending message that keeps the exact log sequence given at
 * construction.
 */
using Calvora.Common;
using Calvora.Common.Logging;
using Newtonsoft.Json;
using NJsonSchema.NewtonsoftJson.Converters;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Calvora.EvtaVel.Products.Player
{
    public class PlayerInfoRequestInternalCommunicationMessage : PlayerInternalCommunicationMessage
    {
        public bool RequestFullResolutionScreenshot { get; set; } = false;
    }

    public class SendLogsInternalCommunicationMessage : PlayerInternalCommunicationMessage
    {
        public SendLogsInternalCommunicationMessage(IEnumerable<Log> logs)
        {
            Logs = logs;
        }
        public IEnumerable<Log> Logs { get; }
    }
}
