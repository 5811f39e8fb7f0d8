/*
 * Links one player to one licences group through two foreign keys, each with its own Requirement
 * navigation.
 */
namespace Calvora.DAL.Entities;

using Calvora.Common;

public class LicencesGroupPlayer : NorleTroEntity
{
    public long LicencesGroupId { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(LicencesGroupId))]
    public LicencesGroup LicencesGroup { get; set; }

    public long PlayerId { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(PlayerId))]
    public Player Player { get; set; }
}
