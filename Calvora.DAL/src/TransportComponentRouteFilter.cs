using System.ComponentModel.DataAnnotations;
using Calvora.Common;

namespace Calvora.DAL.Entities
{
    /// <summary>
    /// Route filter of a transport component, the component counterpart of <see cref="TransportClipRouteFilter"/>.
    /// </summary>
    public class TransportComponentRouteFilter : NorleTroEntity
    {
        public long TransportComponentId { get; set; }

        [Required]
        [StringLength(255)]
        public string RouteId { get; set; }

        public byte? DirectionId { get; set; }

        public string DirectionName { get; set; }

        /// <summary>
        /// Whether this filter shows or hides the route.
        /// </summary>
        public byte FilterType { get; set; }

        [RelatedEntity(RelationType.Parent, nameof(TransportComponentId))]
        public TransportComponentConfig TransportComponentConfig { get; set; }
    }
}
