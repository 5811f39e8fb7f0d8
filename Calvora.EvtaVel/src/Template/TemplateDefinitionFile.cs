/*
 * Attaches one stored file to a template through FileId, which carries the FileId attribute; both
 * navigation properties are excluded from data-contract serialization. Unlike the other link types
 * shown, it derives from BaseEntity and keeps the base GetIdentifier.
 */
using System.Runtime.Serialization;
using Calvora.EvtaVel.Attributes;
using Calvora.EvtaVel.Files;

namespace Calvora.EvtaVel.Template
{
	[CopyRestrictions(restrictions: CopyRestriction.NoRestriction)]
	public class TemplateDefinitionFile : BaseEntity
	{
		public long TemplateId { get; set; }

		[IgnoreDataMember]
		[RelatedEntity(RelationType.Requirement, "TemplateId", false, false)]
		public TemplateDefinition Template { get; set; }

		[FileId]
		public long FileId { get; set; }

		[IgnoreDataMember]
		[RelatedEntity(RelationType.Link, "FileId", false, false)]
		public File File { get; set; }
	}
}
