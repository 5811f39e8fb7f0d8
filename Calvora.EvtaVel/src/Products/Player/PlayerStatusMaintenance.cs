/*
 * Records a maintenance period for a player: start, optional end, reason, done flag, the last user
 * involved, and creation and modification dates. When an instance is constructed, StartDate
 * defaults to the current local time with its offset, so it never starts at the type's default
 * value.
 */
using Calvora.Common;
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Products.Player
{
    [CopyRestrictions(CopyRestriction.Never, MappingRestriction.NoRestriction)]
    public class PlayerStatusMaintenance : BaseEntity, IBaseEntityWithDates
    {
        public DateTimeOffset StartDate { get; set; } = DateTimeOffset.Now;
        public DateTimeOffset? EndDate { get; set; }
        public string? Reason { get; set; }
        public long PlayerId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, nameof(PlayerId))]
        public PlayerDefinition? Player { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, nameof(LastUserId))]
        public EvvavioUser? LastUser { get; set; }
        /// <summary>
        /// Because this is nullable, a record may have no last user, and LastUser then has nothing
        /// to resolve.
        /// </summary>
        public long? LastUserId { get; set; }


        [Display(Name = nameof(Calvora.Common.Resources.Done), ResourceType = typeof(Calvora.Common.Resources))]
        public bool IsDone { get; set; }

        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }

        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }
    }
}
