/*
 * One route filter belonging to a transport clip through TransportClipId. It holds a required
 * route id of up to 255 characters, an optional direction and a filter type. TransportClip folds
 * each filter's type, route id and direction into its unique identifier.
 */
using Calvora.Common;
using Calvora.EvtaVel.Playlist.Clips;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Playlist.Clips
{
    public class RouteFilter : BaseEntity
    {
        public long TransportClipId { get; set; }
        [Required]
        [StringLength(255)]
        public string RouteId { get; set; }
        public byte? DirectionId { get; set; }

        public string DirectionName { get; set; }

        public RouteFilterType FilterType { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Parent, nameof(TransportClipId))]
        public TransportClip TransportClip { get; set; }
    }
}
