using System.Runtime.Serialization;
using Calvora.Common.Caching;
using Calvora.Common.Fonts;

namespace Calvora.EvtaVel.Template
{
	[CopyRestrictions(restrictions: CopyRestriction.Copyable)]
	public class TemplateFontFamily : LinkBaseEntity
	{
		public long TemplateId { get; set; }

		public long FontFamilyId { get; set; }

		[IgnoreDataMember]
		[RelatedEntity(RelationType.OneToOne, "TemplateId", false, false)]
		public TemplateDefinition Template { get; set; }

		[IgnoreDataMember]
		[RelatedEntity(RelationType.ManyToMany, "FontFamilyId", false, false)]
		public FontFamily FontFamily { get; set; }

		/// <summary>
		/// Key built from both ids, e.g. template 3 with font family 41 gives "3_41".
		/// </summary>
		public override object GetIdentifier()
		{
			return $"{TemplateId}_{FontFamilyId}";
		}
	}
}
