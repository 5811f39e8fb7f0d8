/*
 * Link record identified by a Guid and a LinkId, with an optional expiration date and the display
 * it refers to.
 */
using System;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Display
{
    [Common.CopyRestrictions(Common.CopyRestriction.Never)]
    public class EvtaVelLink : Common.BaseEntity
    {
        public Guid Guid { get; set; }

        public string LinkId { get; set; }

        public DateTimeOffset? ExpirationDate { get; set; }

        public long DisplayId { get; set; }
        [IgnoreDataMember]
        [Common.RelatedEntity(Common.RelationType.Requirement, nameof(DisplayId))]
        public DisplayDefinition Display { get; set; }
    }
}
