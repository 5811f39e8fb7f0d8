/*
 * A log entry: a code, details, source and creation times, the session it was written in, and the
 * subject entity given by its type and id. SubjectEntityId has no navigation of its own, unlike
 * the type and session keys.
 */
using System;
using Calvora.Common;

namespace Calvora.DAL.Entities;

public class Log : NorleTroEntity
{
    public Log()
    {
    }

    public long SubjectEntityId { get; set; }

    public long SubjectEntityTypeId { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(SubjectEntityTypeId))]
    public EntityType SubjectEntityType { get; set; }

    public long ApplicationSessionId { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(ApplicationSessionId), false)]
    public ApplicationSession ApplicationSession { get; set; }

    public long LogCode { get; set; }

    public DateTimeOffset SourceDate { get; set; }

    public DateTimeOffset CreationDate { get; set; }

    public string Details { get; set; }
    public string SubjectDetail { get; set; }
}
