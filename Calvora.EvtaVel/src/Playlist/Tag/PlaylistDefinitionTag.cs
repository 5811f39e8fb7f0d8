/*
 * Links one playlist definition to one tag definition through TagId and PlaylistId. Tag is
 * declared as a link relation and Playlist as a requirement, and both navigations are left out of
 * data-member serialization, so the Ids carry the relation when serialized.
 */
using Calvora.Common;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Playlist.Tag
{
    [CopyRestrictions(Common.CopyRestriction.ExplicitOnly, Common.MappingRestriction.NoRestriction)]
    public class PlaylistDefinitionTag:BaseEntity
    {

        public long TagId { get; set; }


        [IgnoreDataMember]
        [RelatedEntity(Common.RelationType.Link,"TagId")]
        public TagDefinition Tag { get; set; }

        public long PlaylistId { get; set; }


        [IgnoreDataMember]
        [RelatedEntity(Common.RelationType.Requirement, "PlaylistId")]
        public PlaylistDefinition Playlist { get; set; }
    }
}
