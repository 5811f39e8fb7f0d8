/*
 * Links a user to a web permission; the identifier is the user id and permission id joined by an
 * underscore, user first.
 */
using Calvora.Common;

namespace Calvora.DAL.Entities;

public class LinkIuserWebPermission : LinkNorleTroEntity
{
    public long IuserId { get; set; }

    public long WebPermissionId { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(IuserId), false)]
    public Iuser Iuser { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(WebPermissionId))]
    public WebPermission WebPermission { get; set; }

    public override object GetIdentifier()
    {
        return $"{IuserId}_{WebPermissionId}";
    }
}
