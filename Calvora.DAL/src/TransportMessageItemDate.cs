/*
 * Holds one date row of a message item, where either StartDate or EndDate may be null. The
 * reconciliation in TransportMessageItem matches these rows by Id.
 */
using Calvora.Common;
using System;

namespace Calvora.DAL.Entities;

public class TransportMessageItemDate : NorleTroEntity
{
    public long TransportMessageItemId { get; set; }

    public DateTime? EndDate { get; set; }

    public DateTime? StartDate { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(TransportMessageItemId), false, false)]
    public TransportMessageItem TransportMessageItem { get; set; }
}
