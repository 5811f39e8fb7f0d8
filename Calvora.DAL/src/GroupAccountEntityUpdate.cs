/*
 * Links a group account to an EntityUpdate by their keys; RelatedEntity ties GroupAccount as
 * ParentContainer through GroupAccountId and EntityUpdate as Parent through EntityUpdateId.
 */
using Calvora.Common;
using System;

namespace Calvora.DAL.Entities;

public class GroupAccountEntityUpdate : NorleTroEntity
{
    public long GroupAccountId { get; set; }

    public long EntityUpdateId { get; set; }

    [ModificationDate]
    public DateTimeOffset LastUpdate { get; set; }

    [RelatedEntity(RelationType.ParentContainer, nameof(GroupAccountId))]
    public GroupAccount GroupAccount { get; set; } = null!;

    [RelatedEntity(RelationType.Parent, nameof(EntityUpdateId))]
    public EntityUpdate EntityUpdate { get; set; } = null!;

}
