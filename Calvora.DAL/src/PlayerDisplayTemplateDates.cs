/*
 * Holds a start date and an optional end date for a player display template, which is this row's
 * parent through PlayerDisplayTemplateId.
 */
using Calvora.Common;
namespace Calvora.DAL.Entities;

public class PlayerDisplayTemplateDates : NorleTroEntity
{
    public long PlayerDisplayTemplateId { get; set; }

    public DateTime StartDate { get; set; }

    public DateTime? EndDate { get; set; }

    #region Relations

    [RelatedEntity(RelationType.Parent, "PlayerDisplayTemplateId")]
    public PlayerDisplayTemplate PlayerDisplayTemplate { get; set; }

    #endregion Relations
}
