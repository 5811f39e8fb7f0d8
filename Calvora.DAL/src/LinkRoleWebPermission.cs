/*
 * Links a role to a web permission; RoleId hides an inherited member and maps to an int column,
 * and the identifier joins role and permission ids, so 3 and 9 give "3_9".
 */
using System.ComponentModel.DataAnnotations.Schema;
using Calvora.Common;

namespace Calvora.DAL.Entities;

public class LinkRoleWebPermission : LinkNorleTroEntity
{
    [Column(TypeName = "int")]
    public new long RoleId { get; set; }

    public long WebPermissionId { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(RoleId))]
    public Role Role { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(WebPermissionId))]
    public WebPermission WebPermission { get; set; }

    public override object GetIdentifier()
    {
        return $"{RoleId}_{WebPermissionId}";
    }
}
