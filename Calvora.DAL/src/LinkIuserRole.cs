/*
 * Assigns a role to a user; GetIdentifier yields user id, underscore, role id, so user 4 with role
 * 1 is "4_1".
 */
using Calvora.Common;

namespace Calvora.DAL.Entities;

public class LinkIuserRole : LinkNorleTroEntity
{
    public long IuserId { get; set; }
    public long RoleId { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(IuserId), false)]
    public Iuser Iuser { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(RoleId))]
    public Role Role { get; set; }

    public override object GetIdentifier()
    {
        return $"{IuserId}_{RoleId}";
    }
}
