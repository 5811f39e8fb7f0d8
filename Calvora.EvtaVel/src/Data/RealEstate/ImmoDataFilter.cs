/*
 * A persisted filter rule that pairs an object type, a condition and a string value, tied to a
 * real-estate clip and component through their id properties. Static helpers build rules and
 * append them to a caller's list. One helper adds a rule per ImmoFilter entry; the other adds a
 * single IN rule built from any value. ImmoFilter is the display-name and value pair that the
 * first helper reads.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Calvora.Common;
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Playlist.Clips;

namespace Calvora.EvtaVel.Data.RealEstate
{
    [CopyRestrictionsAttribute(CopyRestriction.Always)]
    public class ImmoDataFilter : BaseEntity
    {
        public static ImmoDataFilter CreateImmoDataFilter(ImmoFilterObjectType type, ImmoFilterCondition condition, string filterValue) =>
            new ImmoDataFilter
            {
                ObjectType = type,
                FilterCondition = condition,
                FilterValue = filterValue,
            };

        public ImmoFilterObjectType ObjectType { get; set; }
        public ImmoFilterCondition FilterCondition { get; set; }
        public string FilterValue { get; set; }
        public long RealEstateClipId { get; set; }

        /// <summary>
        /// Navigation to the clip named by RealEstateClipId. IgnoreDataMember keeps it out of
        /// data-contract serialization, so only the id is written.
        /// </summary>
        [RelatedEntity(RelationType.Requirement, "RealEstateClipId")]
        [IgnoreDataMember]
        public RealEstateClip RealEstateClip { get; set; }

        public long RealEstateComponentId { get; set; }

        [RelatedEntity(RelationType.Requirement, "RealEstateComponentId")]
        [IgnoreDataMember]
        public RealEstateComponent RealEstateComponent { get; set; }

        public override string ToString()
        {
            return $"ImmoDataFilter_{this.ObjectType}_{this.FilterCondition}_{this.FilterValue}";
        }

        /// <summary>
        /// Appends one rule per filterList entry, all sharing type and condition, and each using
        /// the entry's Value. DisplayName and Selected are not read, so unselected entries are
        /// added too.
        /// </summary>
        public static void AddImmoClipFiltersToImmoDataFilters(List<ImmoDataFilter> immoDataFilters, ImmoFilterObjectType type, ImmoFilterCondition condition, List<ImmoFilter> filterList)
        {
            foreach (var filter in filterList)
            {
                immoDataFilters.Add(CreateImmoDataFilter(type, condition, filter.Value));
            }
        }
        /// <summary>
        /// Adds one IN rule whose value is value.ToString(), lower-cased with the current culture
        /// unless keepValueCase is true (for example "ABC" becomes "abc"). value must be non-null,
        /// since ToString is called on it.
        /// </summary>
        public static void AddImmoClipFilterINValue(List<ImmoDataFilter> immoDataFilterList, ImmoFilterObjectType field, object value, bool keepValueCase = false)
        {
            immoDataFilterList.Add(new ImmoDataFilter
            {
                ObjectType = field,
                FilterValue = keepValueCase ? value.ToString() : value.ToString().ToLower(),
                FilterCondition = ImmoFilterCondition.IN,
            });
        }
    }

    [Serializable]
    public class ImmoFilter
    {
        public string DisplayName { get; set; }
        public string Value { get; set; }
        public bool Selected { get; set; }
    }
}
