/*
 * Links one player display template to one color theme as a link entity, with the template as
 * parent and the theme as a required relation.
 */
using Calvora.Common;
namespace Calvora.DAL.Entities;

public class PlayerDisplayTemplateColorTheme : LinkNorleTroEntity
{
    public long PlayerDisplayTemplateId { get; set; }

    public long ColorThemeId { get; set; }

    #region Relations

    [RelatedEntity(RelationType.Requirement, "ColorThemeId")]
    public ColorTheme ColorTheme { get; set; }

    [RelatedEntity(RelationType.Parent, "PlayerDisplayTemplateId")]
    public PlayerDisplayTemplate PlayerDisplayTemplate { get; set; }
    #endregion Relations

    #region CustomMethods

    /// <summary>
    /// Builds a text key from both ids joined by an underscore, e.g. template 12 and theme 5 give
    /// "12_5".
    /// </summary>
    public override object GetIdentifier()
    {
        return PlayerDisplayTemplateId.ToString() + "_" + ColorThemeId.ToString();
    }
    #endregion CustomMethods
}
