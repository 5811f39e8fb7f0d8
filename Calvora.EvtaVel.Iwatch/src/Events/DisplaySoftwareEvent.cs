/*
 * Asks the display software to stop, start, clean its databases or receive a key press, with Data
 * as the payload and three flags for the key phases.
 */
namespace Calvora.EvtaVel.Iwatch.Events
{
    public class DisplaySoftwareEvent : IWatchEvent
    {
        public static string EventType = "DisplaySoftwareEvent";

        public enum SubTypesList
        {
            Stop,
            Start,
            CleanDatabases,
            KeyPress
        }

        public string Data { get; set; }

        /// <summary>
        /// All three key phases are enabled unless a caller clears them.
        /// </summary>
        public bool SendKeyDown { get; set; } = true;
        public bool SendKeyUp { get; set; } = true;
        public bool SendKeyPress { get; set; } = true;

        public DisplaySoftwareEvent(SubTypesList subEventType) : base(EventType, subEventType.ToString(), IWatchEventSource.Undefined)
        {
        }
    }
}
