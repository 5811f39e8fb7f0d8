/*
 * A name and value of at most 50 characters each tied to a role; RoleId hides an inherited member
 * and maps to an int column, so only ids within int range fit.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Calvora.Common;

namespace Calvora.DAL.Entities;

public class LinkRoleGroup : NorleTroEntity
{
    [Column(TypeName = "int")]
    public new long RoleId { get; set; }
    [StringLength(50)]
    public string Name { get; set; }
    [StringLength(50)]
    public string Value { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(RoleId))]
    public Role Role { get; set; }
}
