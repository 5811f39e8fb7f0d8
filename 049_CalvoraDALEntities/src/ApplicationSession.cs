using Calvora.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Calvora.DAL.Entities
{
    public class ApplicationSession : NorleTroEntity
    {
        /// <summary>
        /// Both collections start empty, so the navigation lists are never null before they are
        /// loaded.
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
        /// A null ParentSessionId leaves the session without a parent.
        /// </summary>
        [RelatedEntityAttribute(RelationType.OneToMany, "ParentSessionId")]
        public ApplicationSession? ParentSession { get; set; }

        [RelatedEntityList(RelationType.ManyToOne, "Id", requireAllEntities: false)]
        public ICollection<ApplicationSession> Children { get; set; }

        [RelatedEntity(RelationType.ManyToOneNUllable, "SourceEntityTypeId")]
        public EntityType? SourceEntityType { get; set; }

        [RelatedEntityList(RelationType.OneToMany, "Id")]
        public ICollection<Log> Logs { get; set; }

    }
}
