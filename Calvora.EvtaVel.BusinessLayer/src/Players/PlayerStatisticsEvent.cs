/*
 * Holds one player statistics record: when it happened, the kind of event, an identifier, an
 * optional duration and a string value.
 */
using System;
using Calvora.EvtaVel.Products.Player;

namespace Calvora.EvtaVel.BusinessLayer.Players
{
    public class PlayerStatisticsEvent
    {
        public DateTimeOffset Timestamp { get; set; }
        public StatisticsEvent Event { get; set; }
        public string Id { get; set; }
        public TimeSpan? Duration { get; set; }
        public string Value { get; set; }
    }
}
