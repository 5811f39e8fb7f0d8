/*
 * One bandwidth usage sample for a player, with inbound and outbound figures, its DateTime and a
 * modification date. The Player navigation is tagged as a related-list component and is left out
 * of data-contract serialization.
 */
using Calvora.Common;
using System;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Products.Player
{
    [CopyRestrictions(CopyRestriction.Never, MappingRestriction.NoRestriction)]
    public class PlayerUsageHistory : BaseEntity
    {
        public long PlayerId { get; set; }
        public long InboundBandwidth { get; set; }
        public long OutboundBandwidth { get; set; }

        public DateTimeOffset DateTime { get; set; }

        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }


        [IgnoreDataMember]
        [RelatedEntityList(RelationType.Component, nameof(PlayerId))]
        public PlayerDefinition? Player { get; set; }
    }
}
