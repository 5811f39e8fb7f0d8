using Calvora.Common;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Playlist.Tag
{
    /// <summary>
    /// A named tag owned by an account group. Name is required, and the group link is not
    /// serialized.
    /// </summary>
    [CopyRestrictions(Common.CopyRestriction.SourceOnly, Common.MappingRestriction.SourceOnly)]
    public class TagDefinition : BaseEntity
    {
        [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Resources))]
        public string Name { get; set; }

        public long AccountGroupId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(Common.RelationType.ManyToOne,"AccountGroupId")]
        public AccountGroup AccountGroup { get; set; }
    }
}
