using System;

namespace Calvora.Common.Logging
{
    /// <summary> An application session to wrap a big action in the application to group all the logs from this action. </summary>
    [CopyRestrictions(CopyRestriction.Never)]
    public class ApplicationSession : BaseEntity
    {
        /// <summary> The GUID of the session. </summary>
        public Guid Guid { get; set; }

        /// <summary> The id of the parent session. </summary>
        public long? ParentSessionId { get; set; }

        /// <summary> The start date of the session. Can be the start date of receiving the request, job, import, etc. </summary>
        public DateTimeOffset StartDate { get; set; }

        /// <summary> The more accurate start date of the session. </summary>
        public DateTimeOffset SourceStartDate { get; set; }

        /// <summary> If defined, the end date of the session. </summary>
        public DateTimeOffset? EndDate { get; set; }

        /// <summary> If defined, the source end date of the session. </summary>
        public DateTimeOffset? SourceEndDate { get; set; }

        /// <summary> The type of the source that start this session. </summary>
        public OwnerType OwnerType { get; set; }

        /// <summary> The id of the source entity that start this session. </summary>
        public long? SourceEntityId { get; set; }

        /// <summary> The type id of the source entity that start this session. </summary>
        public long? SourceEntityTypeId { get; set; }

        /// <summary> The type of the source entity that start this session. </summary>
        [RelatedEntity(RelationType.Requirement, nameof(SourceEntityTypeId))]
        public EntityType SourceEntityType { get; set; }

        /// <summary> The parent session. </summary>
        [RelatedEntity(RelationType.Parent, nameof(ParentSessionId))]
        public ApplicationSession ParentSession { get; set; }
    }
}
