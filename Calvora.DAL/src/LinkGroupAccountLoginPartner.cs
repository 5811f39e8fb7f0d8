/*
 * Pairs a group account with an integer login partner value; its identifier is that integer, an
 * underscore, then the account id.
 */
using Calvora.Common;

namespace Calvora.DAL.Entities;

public class LinkGroupAccountLoginPartner : LinkNorleTroEntity
{
    public int LoginPartner { get; set; }

    public long GroupAccountId { get; set; }

    [RelatedEntity(RelationType.ParentContainer, nameof(GroupAccountId))]
    public GroupAccount GroupAccount { get; set; }

    public override object GetIdentifier()
    {
        return $"{LoginPartner}_{GroupAccountId}";
    }
}
