using Calvora.Common;
using Calvora.EvtaVel.Product.ProductPackage;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Playlist.Tag
{
    /// <summary>
    /// Link row joining one tag to one playlist by id. The navigation properties are kept out of
    /// serialized output.
    /// </summary>
    [CopyRestrictions(Common.CopyRestriction.SourceOnly, Common.MappingRestriction.SourceOnly)]
    public class PlaylistDefinitionTag:BaseEntity
    {

        public long TagId { get; set; }


        [IgnoreDataMember]
        [RelatedEntity(Common.RelationType.ManyToMany,"TagId")]
        public TagDefinition Tag { get; set; }

        public long PlaylistId { get; set; }


        [IgnoreDataMember]
        [RelatedEntity(Common.RelationType.OneToOne, "PlaylistId")]
        public PlaylistDefinition Playlist { get; set; }
    }
}
