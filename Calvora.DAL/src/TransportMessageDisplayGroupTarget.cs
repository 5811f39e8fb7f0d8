/*
 * One target of a display group, made of a Value and a byte Type; the owning group compares
 * targets by this pair when deciding what to save.
 */
using Calvora.Common;
using System;
using System.ComponentModel.DataAnnotations;

namespace Calvora.DAL.Entities
{
    public class TransportMessageDisplayGroupTarget : NorleTroEntity
    {
        public long TransportMessageDisplayGroupId { get; set; }

        [StringLength(255)]
        public string Value { get; set; } = null!;
        public byte Type { get; set; }

        [RelatedEntity(RelationType.Requirement, "TransportMessageDisplayGroupId")]
        public virtual TransportMessageDisplayGroup TransportMessageDisplayGroup { get; set; } = null!;
    }
}
