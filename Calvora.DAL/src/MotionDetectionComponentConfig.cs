/*
 * Holds a motion detection setting for one template component on one player display template:
 * device type and sensitivity as single bytes, an address and instance id of up to 255 characters
 * each, and creation and update dates marked by attributes.
 */
using Calvora.Common;
using Calvora.DAL;
using System.ComponentModel.DataAnnotations;
namespace Calvora.DAL.Entities
{
    public class MotionDetectionComponentConfig : NorleTroEntity, INorleTroEntityWithDates
    {
        public long ComponentId { get; set; }
        public long DisplayTemplateId { get; set; }

        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }

        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }

        public byte DeviceType { get; set; }
        public byte Sensitivity { get; set; }

        [StringLength(255)]
        public string Address { get; set; }

        [StringLength(255)]
        public string InstanceId { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(ComponentId))]
        public TemplateComponent Component { get; set; }
        [RelatedEntity(RelationType.Requirement, nameof(DisplayTemplateId))]
        public PlayerDisplayTemplate DisplayTemplate { get; set; }
    }
}
