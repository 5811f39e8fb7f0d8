/*
 * Records a maintenance period for a required player: a start, an optional end, a reason and a
 * done flag. It also keeps the optional user who last changed it and its creation and update
 * timestamps.
 */
using Calvora.Common;
namespace Calvora.DAL.Entities;

public class PlayerStatusMaintenance : NorleTroEntity, INorleTroEntityWithDates
{
    #region Properties
    public DateTimeOffset StartDate { get; set; }
    public DateTimeOffset? EndDate { get; set; }
    public string Reason { get; set; }
    public bool IsDone { get; set; }
    [ModificationDate]
    public DateTimeOffset LastUpdate { get; set; }
    [CreationDate]
    public DateTimeOffset CreationDate { get; set; }
    #endregion Properties

    #region Relations
    [RelatedEntity(RelationType.Requirement, "PlayerId")]
    public Player Player { get; set; }
    public long PlayerId { get; set; }

    [RelatedEntity(RelationType.Requirement, "LastUserId")]
    public Iuser LastUser { get; set; }
    /// <summary>
    /// Nullable, so a record may have no LastUser relation at all.
    /// </summary>
    public long? LastUserId { get; set; }
    #endregion Relations
}
