/*
 * Links a player display template (the parent) to a required font family as a link entity, keyed
 * by both ids.
 */
using Calvora.Common;
namespace Calvora.DAL.Entities;

public class PlayerDisplayTemplatesFontFamilies : LinkNorleTroEntity
{
    public long PlayerDisplayTemplateId { get; set; }

    public long FontFamilyId { get; set; }

    #region Relations

    [RelatedEntity(RelationType.Parent, "PlayerDisplayTemplateId")]
    public PlayerDisplayTemplate PlayerDisplayTemplate { get; set; }

    [RelatedEntity(RelationType.Requirement, "FontFamilyId")]
    public FontFamily FontFamily { get; set; }
    #endregion Relations

    #region CustomMethods

    /// <summary>
    /// Interpolates both ids around an underscore, e.g. template 7 and font family 3 yield "7_3".
    /// </summary>
    public override object GetIdentifier()
    {
        return $"{PlayerDisplayTemplateId}_{FontFamilyId}";
    }
    #endregion CustomMethods
}
