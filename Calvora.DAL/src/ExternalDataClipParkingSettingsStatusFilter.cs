/*
 * Links one status value to a parking-settings row. The pair of settings Id and Status identifies
 * the link, so each status appears at most once per settings row.
 */
using Calvora.Common;

namespace Calvora.DAL.Entities
{
    [System.ComponentModel.DataAnnotations.Schema.Table("ExternalDataClipParkingSettingsStatusFilters")]
    public class ExternalDataClipParkingSettingsStatusFilter : LinkNorleTroEntity
    {
        public long ExternalDataClipParkingSettingsId { get; set; }
        public byte Status { get; set; }

        [RelatedEntity(RelationType.Parent, nameof(ExternalDataClipParkingSettingsId))]
        public ExternalDataClipParkingSettings ExternalDataClipParkingSettings { get; set; } = null!;


        /// <summary>
        /// Joins the two key parts with an underscore. Settings 42 with status 3 gives "42_3".
        /// </summary>
        public override object GetIdentifier()
        {
            return ExternalDataClipParkingSettingsId + "_" + Status.ToString();
        }
    }
}
