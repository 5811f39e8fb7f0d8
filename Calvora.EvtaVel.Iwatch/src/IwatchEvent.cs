/*
 * Event arguments that describe an event by a type string, an optional subtype and a source.
 */
using System;

namespace Calvora.EvtaVel.Iwatch
{
    [Serializable]
    public class IWatchEvent : EventArgs
    {
        /// <summary>
        /// Get-only, so it is fixed once the constructor has run. Type and SubType are public
        /// fields and can still be changed.
        /// </summary>
        public IWatchEventSource EventSource { get; }
        public string Type;
        public string SubType;

        public IWatchEvent(string type, string subType = null, IWatchEventSource eventSource = IWatchEventSource.Undefined)
        {
            Type = type;
            SubType = subType;
            EventSource = eventSource;
        }
    }
}
