/*
 * Link entity attaching a language, given by code and display name, to a template.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Template
{
	[CopyRestrictions(restrictions: CopyRestriction.NoRestriction)]
	public class TemplateLanguage : LinkBaseEntity
	{
		/// <summary>
		/// Represents language code
		/// </summary>
		[StringLength(16)]
		public string LanguageCode { get; set; }

		[StringLength(100)]
		public string Name { get; set; }

		public long TemplateId { get; set; }

		[IgnoreDataMember]
		[RelatedEntity(RelationType.Requirement, "TemplateId", false, false)]
		public TemplateDefinition Template { get; set; }

		/// <summary>
		/// The key uses the language code instead of a numeric id, so template 3 with code "en-US"
		/// gives "3_en-US". A null code yields "3_" because interpolation renders null as empty.
		/// </summary>
		public override object GetIdentifier()
		{
			return $"{TemplateId}_{LanguageCode}";
		}
	}
}
