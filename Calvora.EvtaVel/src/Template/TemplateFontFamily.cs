/*
 * Link entity joining a template to a font family and identified by the pair of ids.
 */
using System.Runtime.Serialization;
using Calvora.Common.Fonts;

namespace Calvora.EvtaVel.Template
{
	[CopyRestrictions(restrictions: CopyRestriction.NoRestriction)]
	public class TemplateFontFamily : LinkBaseEntity
	{
		public long TemplateId { get; set; }

		public long FontFamilyId { get; set; }

		[IgnoreDataMember]
		[RelatedEntity(RelationType.Requirement, "TemplateId", false, false)]
		public TemplateDefinition Template { get; set; }

		[IgnoreDataMember]
		[RelatedEntity(RelationType.Link, "FontFamilyId", false, false)]
		public FontFamily FontFamily { get; set; }

		/// <summary>
		/// Returns "TemplateId_FontFamilyId", such as "7_42". Any of these links in a template's
		/// list makes that template's ContainFonts true.
		/// </summary>
		public override object GetIdentifier()
		{
			return $"{TemplateId}_{FontFamilyId}";
		}
	}
}
