/*
 * Links a user to a player; GetIdentifier gives user id then player id, so user 10 and player 7
 * produce "10_7".
 */
using Calvora.Common;
using Calvora.DAL;

namespace Calvora.DAL.Entities;

public class LinkPartnerUserPlayer : LinkNorleTroEntity
{
    public long IuserId { get; set; }
    public long PlayerId { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(IuserId), false)]
    public Iuser Iuser { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(PlayerId))]
    public Player Player { get; set; }
    public override object GetIdentifier()
    {
        return $"{IuserId}_{PlayerId}";
    }
}
