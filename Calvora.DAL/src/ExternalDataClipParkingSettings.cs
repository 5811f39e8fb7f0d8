/*
 * Holds the parking thresholds for one external data clip, keyed by the clip's own Id, along with
 * the set of statuses to filter on.
 */
using System.Collections.Generic;
using Calvora.Common;

namespace Calvora.DAL.Entities
{
    [System.ComponentModel.DataAnnotations.Schema.Table("ExternalDataClipParkingSettings")]
    public class ExternalDataClipParkingSettings : NorleTroEntity
    {
        [RelatedEntity(RelationType.Parent, nameof(Id))]
        public ExternalDataClip ExternalDataClip { get; set; } = null!;
        public int? MinimumAvailablePlaces { get; set; }
        /// <summary>
        /// The percentage form of the available-places threshold. Both thresholds are nullable and
        /// independent of each other.
        /// </summary>
        public double? MinimumAvailablePlacesPercent { get; set; }

        [RelatedEntityList(RelationType.Link, nameof(Id))]
        public ICollection<ExternalDataClipParkingSettingsStatusFilter> ExternalDataClipParkingSettingsStatusFilters
        {
            get; set;
        } = new HashSet<ExternalDataClipParkingSettingsStatusFilter>();
    }
}
