using System.Runtime.Serialization;
using Calvora.EvtaVel.Attributes;
using Calvora.EvtaVel.Files;

namespace Calvora.EvtaVel.Template
{
	[CopyRestrictions(restrictions: CopyRestriction.Copyable)]
	public class TemplateDefinitionFile : BaseEntity
	{
		public long TemplateId { get; set; }

		[IgnoreDataMember]
		[RelatedEntity(RelationType.OneToOne, "TemplateId", false, false)]
		public TemplateDefinition Template { get; set; }

		[FileId]
		public long FileId { get; set; }

		[IgnoreDataMember]
		[RelatedEntity(RelationType.ManyToMany, "FileId", false, false)]
		public File File { get; set; }
	}
}
