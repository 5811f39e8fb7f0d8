/*
 * Link entity joining a template to a color theme, with the template side as a requirement and the
 * theme side as a link.
 */
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Template
{
	[CopyRestrictions(restrictions: CopyRestriction.NoRestriction)]
	public class TemplateDefinitionColorTheme : LinkBaseEntity
	{
		public long TemplateId { get; set; }

		[IgnoreDataMember]
		[RelatedEntity(RelationType.Requirement, "TemplateId", false, false)]
		public TemplateDefinition Template { get; set; }

		public long ColorThemeId { get; set; }

		[IgnoreDataMember]
		[RelatedEntity(RelationType.Link, "ColorThemeId", false, false)]
		public ColorTheme ColorTheme { get; set; }

		/// <summary>
		/// Combines both ids, so template 12 with theme 5 gives "12_5", and the pair rather than
		/// one id names the link.
		/// </summary>
		public override object GetIdentifier()
		{
			return $"{TemplateId}_{ColorThemeId}";
		}
	}
}
