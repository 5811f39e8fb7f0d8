/*
 * Stores a named credential for a player as an entity linked to it by PlayerId. The identifier is
 * limited to 150 characters, and the creation and modification dates are marked by attributes. The
 * Player navigation is left out of data-contract serialization.
 */
using Calvora.Common;
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Products.Player
{
    [CopyRestrictions(CopyRestriction.Never, MappingRestriction.NoRestriction)]
    public class PlayerPassword : BaseEntity, IBaseEntityWithDates
    {
        public long PlayerId { get; set; }

        [StringLength(150)]
        public virtual string? Identifier { get; set; }

        public virtual string? Password { get; set; }


        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }

        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }


        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, nameof(PlayerId))]
        public PlayerDefinition? Player { get; set; }
    }
}
