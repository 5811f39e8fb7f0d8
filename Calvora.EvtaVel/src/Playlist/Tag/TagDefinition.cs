/*
 * Defines a named tag owned by an account group; Name is required, and the AccountGroup
 * navigation, bound to AccountGroupId as a requirement, is left out of data-member serialization.
 */
using Calvora.Common;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Playlist.Tag
{
    [CopyRestrictions(Common.CopyRestriction.ExplicitOnly, Common.MappingRestriction.NoRestriction)]
    public class TagDefinition : BaseEntity
    {
        [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Calvora.Common.Resources))]
        public string Name { get; set; }

        public long AccountGroupId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(Common.RelationType.Requirement,"AccountGroupId")]
        public AccountGroup AccountGroup { get; set; }
    }
}
