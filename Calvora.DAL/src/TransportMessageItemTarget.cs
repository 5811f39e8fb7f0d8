/*
 * Holds one target of a message item as a byte Type plus a Value of up to 255 characters. The
 * item's reconciliation matches targets on this pair rather than on Id.
 */
using Calvora.Common;
using System.ComponentModel.DataAnnotations;

namespace Calvora.DAL.Entities;

public class TransportMessageItemTarget : NorleTroEntity
{
    public long TransportMessageItemId { get; set; }

    [StringLength(255)]
    public string Value { get; set; }

    public byte Type { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(TransportMessageItemId), false, false)]
    public TransportMessageItem TransportMessageItem { get; set; }
}
