/*
 * Join entity pairing a template with a color theme, identified by the pair of their ids.
 */
using Calvora.Common;


namespace Calvora.DAL.Entities
{
    /// <summary>
    /// BO class implementation for 'TemplateColorTheme' table object
    /// </summary>	
    
    public class TemplateColorTheme : LinkNorleTroEntity
    {

        public long TemplateId { get; set; }

        public long ColorThemeId { get; set; }

        [RelatedEntity(RelationType.Requirement, "ColorThemeId")]
        public ColorTheme ColorTheme { get; set; }

        [RelatedEntity(RelationType.Requirement, "TemplateId")]
        public Template Template { get; set; }

        
		public override object GetIdentifier()
		{
			// Composite string key: TemplateId 12 and ColorThemeId 5 give "12_5".
			return $"{TemplateId}_{ColorThemeId}";
		}
    }
}
