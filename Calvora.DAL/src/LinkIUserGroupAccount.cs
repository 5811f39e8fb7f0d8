/*
 * Links a user to a group account; the identifier puts the user id first, so user 8 in account 2
 * is "8_2", distinct from "2_8".
 */
using Calvora.Common;
using Calvora.DAL;

namespace Calvora.DAL.Entities;

public class LinkIUserGroupAccount : LinkNorleTroEntity
{
    public long IuserId { get; set; }

    public long GroupAccountId { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(IuserId), false)]
    public Iuser Iuser { get; set; }
    [RelatedEntity(RelationType.ParentContainer, nameof(GroupAccountId))]
    public GroupAccount GroupAccount { get; set; }

    public override object GetIdentifier()
    {
        return $"{IuserId}_{GroupAccountId}";
    }
}
