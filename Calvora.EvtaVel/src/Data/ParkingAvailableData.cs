/*
 * Holds per-settings filters for parking clip data: a minimum number of free places, a minimum
 * free-place percentage, and status filters stored as link entities. GetKey flattens these values
 * into one string, so equal filter settings give the same text.
 */
using Calvora.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Data
{
    /// <summary>
    /// Represents the settings for filtering clip parking data.
    /// </summary>
    [CopyRestrictions(CopyRestriction.Never)]
    public class ExternalDataClipParkingSettings : BaseEntity
    {
        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, "Id")]
        public ExternalDataSettings? ExternalDataSettings { get; set; }
        public int? MinimumAvailablePlaces { get; set; }
        public double? MinimumAvailablePlacesPercent { get; set; }
        [Display(Name = "StatusFilters", ResourceType = typeof(Resources))]
        [RelatedEntityList(RelationType.Component, "Id")]
        public List<ExternalDataClipParkingSettingsStatusFilter> ExternalDataClipParkingSettingsStatusFilters { get; set; } = new List<ExternalDataClipParkingSettingsStatusFilter>();

        public string GetKey()
        {
            // Null minimums become empty text, e.g. null count, 50 percent and statuses 1 and 3
            // give "_50_1_3". Statuses keep list order, so the same filters in another order give
            // another key, and the percentage is formatted with the current culture.
            return $"{MinimumAvailablePlaces}_{MinimumAvailablePlacesPercent}_{String.Join("_", ExternalDataClipParkingSettingsStatusFilters.Select(f => f.Status.ToString()))}";
        }
    }

    /// <summary>
    /// Represents a the statuses that are going to be used for filtering clip parking data.
    /// </summary>
    public class ExternalDataClipParkingSettingsStatusFilter : LinkBaseEntity
    {
        public long ExternalDataClipParkingSettingsId { get; set; }
        public byte Status { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, "ExternalDataClipParkingSettingsId")]
        public ExternalDataClipParkingSettings? ExternalDataClipParkingSettings { get; set; }

        public override object GetIdentifier()
        {
            // Identifier joins the settings id and the status, e.g. settings 4 and status 2 give
            // "4_2".
            return $"{ExternalDataClipParkingSettingsId}_{Status.ToString()}";
        }
    }
}
