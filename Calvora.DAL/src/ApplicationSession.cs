/*
 * Entity for a session that can nest under a parent session, recording both source-side and local
 * start and end times, an owner type, an optional source entity and the session's logs.
 */
using Calvora.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Calvora.DAL.Entities
{
    public class ApplicationSession : NorleTroEntity
    {
        /// <summary>
        /// Both collections start empty rather than null, so children and logs can be added to a
        /// new session before it is loaded or saved.
        /// </summary>
        public ApplicationSession()
        {
            Children = new HashSet<ApplicationSession>();
            Logs = new HashSet<Log>();

        }
        [StringLength(100)]
        public Guid Guid { get; set; }
        public long? ParentSessionId { get; set; }
        public DateTimeOffset SourceStartDate { get; set; }
        [CreationDate]
        public DateTimeOffset StartDate { get; set; }
        public DateTimeOffset? SourceEndDate { get; set; }
        public DateTimeOffset? EndDate { get; set; }
        public byte OwnerType { get; set; }
        public long? SourceEntityId { get; set; }
        public long? SourceEntityTypeId { get; set; }

        /// <summary>
        /// Self-reference: ParentSessionId points at another session, and Children holds the
        /// sessions that point back at this one.
        /// </summary>
        [RelatedEntity(RelationType.Parent, "ParentSessionId")]
        public ApplicationSession? ParentSession { get; set; }

        [RelatedEntityList(RelationType.Child, "Id", false)]
        public ICollection<ApplicationSession> Children { get; set; }

        [RelatedEntity(RelationType.Requirement, "SourceEntityTypeId")]
        public EntityType? SourceEntityType { get; set; }

        [RelatedEntityList(RelationType.Child, "Id")]
        public ICollection<Log> Logs { get; set; }

    }
}
