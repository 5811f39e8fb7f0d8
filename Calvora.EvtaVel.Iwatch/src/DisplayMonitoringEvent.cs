/*
 * A display monitoring event that carries only its type name and subtype, with no payload.
 */
using Calvora.EvtaVel.Iwatch;

namespace Calvora.EvtaVel.Iwatch
{
    public class DisplayMonitoringEvent : IWatchEvent
    {
        public enum SubTypesList
        {
            Request = 1,
            SendToServer = 2,
            DailySendToServer = 3
        }
        public static string TypeName = "DisplayMonitoringEvent";

        /// <summary>
        /// The subtype is passed on as its enum name, so SendToServer becomes the SubType string
        /// "SendToServer".
        /// </summary>
        public DisplayMonitoringEvent(SubTypesList subType) : base(TypeName, subType.ToString())
        {

        }
    }
}
