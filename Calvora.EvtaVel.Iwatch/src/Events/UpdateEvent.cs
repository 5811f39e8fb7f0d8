/*
 * Announces updates under the shared UpdateEvent type. Each subclass sets its own subtype,
 * "Displays" or "Configuration", and carries the new data as a read-only property set once in the
 * constructor. Listeners tell the two apart by subtype, since the event type is the same for both.
 */
using Calvora.EvtaVel.Display;
using System.Collections.ObjectModel;

namespace Calvora.EvtaVel.Iwatch.Events
{
    public static class UpdateEvent
    {
        public static string EventType = "UpdateEvent";
    }

    public class DisplaysUpdateEvent : IWatchEvent
    {
        public static string SubEventType = "Displays";
        /// <summary>
        /// A read-only collection, so listeners cannot add or remove displays through this event.
        /// </summary>
        public ReadOnlyCollection<DisplayDefinition> Displays { get; }

        public DisplaysUpdateEvent(ReadOnlyCollection<DisplayDefinition> displays) : base(UpdateEvent.EventType, DisplaysUpdateEvent.SubEventType)
        {
            Displays = displays;
        }
    }

    public class ConfigurationUpdateEvent : IWatchEvent
    {
        public static string SubEventType = "Configuration";
        public Products.Player.IwatchPlayerConfig Configuration { get; }

        public ConfigurationUpdateEvent(Products.Player.IwatchPlayerConfig iwatchPlayerConfig) : base(UpdateEvent.EventType, ConfigurationUpdateEvent.SubEventType)
        {
            Configuration = iwatchPlayerConfig;
        }
    }
}
