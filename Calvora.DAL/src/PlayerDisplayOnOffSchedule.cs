/*
 * Links a schedule to a player, as a pair of keys with navigations to both ends.
 */
using Calvora.Common;

namespace Calvora.DAL.Entities;

public partial class PlayerDisplayOnOffSchedule : LinkNorleTroEntity
{
    public PlayerDisplayOnOffSchedule()
    {
    }

    public long ScheduleId { get; set; }
    public long PlayerId { get; set; }

    [RelatedEntity(RelationType.Requirement, "ScheduleId")]
    public virtual Schedule Schedule { get; set; }

    [RelatedEntity(RelationType.Requirement, "PlayerId")]
    public virtual Player Player { get; set; }

    /// <summary>
    /// Joins the two keys into a single identifier. For example, ScheduleId 5 and PlayerId 12 give
    /// "5_12", and each pair gives a different string.
    /// </summary>
    public override object GetIdentifier()
    {
        return $"{ScheduleId}_{PlayerId}";
    }
}
