/*
 * Entity recording a target entity by Name and Identifier, an optional parent pair of the same
 * shape, unbounded Content, a byte Operation code and an optional user.
 */
using Calvora.Common;
using System.ComponentModel.DataAnnotations;
namespace Calvora.DAL.Entities;

public class PendingEntityUpdate : NorleTroEntity
{
    public PendingEntityUpdate()
    {
    }

    [StringLength(255)]
    [Required]
    public string Name { get; set; }

    [StringLength(255)]
    [Required]
    public string Identifier { get; set; }

    [StringLength(255)]
    public string ParentName { get; set; }

    [StringLength(255)]
    public string ParentIdentifier { get; set; }

    /// <summary>
    /// Nullable, so a row may have no user.
    /// </summary>
    public long? UserId { get; set; }

    [RelatedEntity(RelationType.Requirement, "UserId", false, false)]
    public Iuser User { get; set; }

    public string Content { get; set; }

    public byte Operation { get; set; }
}
