/*
 * Links a schedule (the parent) to a required player as a link entity.
 */
using Calvora.Common;
namespace Calvora.DAL.Entities;

public class PlayerUpgradeSchedule : LinkNorleTroEntity
{
    public long ScheduleId { get; set; }

    public long PlayerId { get; set; }

    #region Relations

    [RelatedEntity(RelationType.Parent, "ScheduleId")]
    public Schedule Schedule { get; set; }

    [RelatedEntity(RelationType.Requirement, "PlayerId")]
    public Player Player { get; set; }

    #endregion Relations

    #region CustomMethods

    /// <summary>
    /// The key text is the schedule id, then the player id, e.g. schedule 4 and player 9 give
    /// "4_9".
    /// </summary>
    public override object GetIdentifier() => $"{ScheduleId}_{PlayerId}";

    #endregion CustomMethods
}
