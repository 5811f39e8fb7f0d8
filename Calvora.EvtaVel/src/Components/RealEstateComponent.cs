/*
 * Configures a template component of the RealEstate type and gives its data to callers through a
 * datasource wrapper. RealEstateComponent holds display flags, a list of filters and the group
 * data it requires. GetDataAsync passes the component itself to a new
 * RealEstateGroupDatasourceData. That wrapper reads Data and Filters on each property access
 * instead of copying them, so its listings and members follow the component's current filters.
 * When Data is null, the wrapper yields empty collections, group id 0 and a default LastUpdate.
 */
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.RealEstate;
using Calvora.EvtaVel.Files;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.RealEstate;
using Calvora.RealEstate.Members;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Components
{
    [DataProviderInterface(typeof(IRealEstateComponentDataProvider))]
    [ComponentType(TemplateComponentTypes.RealEstate)]
    public class RealEstateComponent : TemplateComponentConfiguration
    { 
        /// <summary>
        /// True only when the string parses to RealEstate. Name matching is case-sensitive, and
        /// Enum.TryParse also accepts the numeric value written as digits.
        /// </summary>
        public static bool ValidateType(string compType)
        {
            return Enum.TryParse(compType, out TemplateComponentTypes validtype) && validtype == TemplateComponentTypes.RealEstate;
        }

        [RelatedEntityList(RelationType.Component, "Id")]
        public List<ImmoDataFilter> Filters { get; set; } = [];

        /// <summary>
        /// ComponentType is set after the base constructor has run, so RealEstate replaces any
        /// value the base sets.
        /// </summary>
        public RealEstateComponent() :base()
        {
            ComponentType = TemplateComponentTypes.RealEstate;
        }

        /// <summary>
        /// Show address in listing
        /// </summary>
        public bool ShowAddress { get; set; } = false;

        /// <summary>
        /// ShowMLS in listing
        /// </summary>
        public bool ShowMLS { get; set; } = false;

        /// <summary>
        /// UseSecondaryPhone in listing
        /// </summary>
        public bool UseSecondaryPhone { get; set; } = false;

        /// <summary>
        /// ShowAgentPictures
        /// </summary>
        public bool ShowAgentPictures { get; set; } = false;

        /// <summary>
        /// ShowAgentPhone
        /// </summary>
        public bool ShowAgentPhone { get; set; } = false;

        /// <summary>
        /// ShowAgentEmail
        /// </summary>
        public bool ShowAgentEmail { get; set; } = false;

        /// <summary>
        /// ShowAgentTitle
        /// </summary>
        public bool ShowAgentTitle { get; set; } = false;

        public override bool UseData => true;

        /// <summary>
        /// The identifier changes whenever any flag or filter changes, but not when only the filter
        /// order changes, because the filter strings are sorted before they are joined. For
        /// example, with all flags false and two filters that render as "b" and "a", the result is
        /// RealEstateGroupData_False_False_False_False_False_False_False_a_b. With no filters, the
        /// string ends in an underscore.
        /// </summary>
        public override string UniqueIdentifier => $"RealEstateGroupData_{ShowAddress}_{ShowMLS}_{UseSecondaryPhone}_{ShowAgentPictures}_{ShowAgentPhone}_{ShowAgentEmail}_{ShowAgentTitle}_{String.Join("_", Filters.Select(f => f.ToString()).OrderBy(s => s))}";

        [RelatedEntity(RelationType.Requirement, true)]
        public RealEstateGroupData Data { get; set; }

        /// <summary>
        /// Completes synchronously and does not use filenameProvider. The returned wrapper keeps a
        /// reference to this component.
        /// </summary>
        public override Task<IDatasourceData> GetDataAsync(IFilenameProvider filenameProvider)
        {
            return Task.FromResult((IDatasourceData)new RealEstateGroupDatasourceData(this));
        }
    }

    
    public class RealEstateGroupDatasourceData : IDatasourceData
    {
        private readonly RealEstateComponent Component;
        public RealEstateGroupDatasourceData(RealEstateComponent component)
        {
            Component = component;
            // LastUpdate is captured once here, so later changes to Data don't update it. Without
            // Data, it stays default(DateTimeOffset).
            if (component.Data != null)
            {
                LastUpdate = component.Data.LastUpdate;
            }
           
        }
        public string UniqueIdentifier => Component.UniqueIdentifier;

        public string DataIdentifier => "";


        /// <summary>
        /// Reports no entities in use; each call returns a new empty dictionary.
        /// </summary>
        public IDictionary<string, ICollection<object>> GetEntitiesInUse()
        {
            return new Dictionary<string, ICollection<object>>();
        }

        public DateTimeOffset LastUpdate { get; set; }

        public long GroupId => Component.Data?.GroupId ?? 0;

        /// <summary>
        /// Recomputed on each access: the listings in Data are passed through the component's
        /// filters by RealEstateDatasourceData.FilterListingList.
        /// </summary>
        public IEnumerable<Calvora.RealEstate.Listings.Listing> Listings => Component.Data == null
            ? []
            : Calvora.EvtaVel.Playlist.Clips.RealEstateDatasourceData.FilterListingList(Component.Data.Listings, Component.Filters);


        /// <summary>
        /// Keeps each member whose Code passes ValidateMemberFilters against the component's
        /// filters. The Where is deferred, so the check runs each time the result is enumerated.
        /// </summary>
        public IEnumerable<Calvora.RealEstate.Members.Member> Members => Component.Data == null
            ? (IEnumerable<Calvora.RealEstate.Members.Member>)[]
            : (IEnumerable<Calvora.RealEstate.Members.Member>)Component.Data.Members.Where(m => Calvora.EvtaVel.Playlist.Clips.RealEstateDatasourceData.ValidateMemberFilters(m.Code, Component.Filters));

        /// <summary>
        /// Unlike listings and members, cities and characteristics are not narrowed by Filters.
        /// </summary>
        public IEnumerable<City> Cities => Component.Data == null ? (IEnumerable<City>)[] : Component.Data.Cities;

        public IEnumerable<Calvora.RealEstate.Listings.Caracteristics> Characteristics => Component.Data == null ? [] : Component.Data.Characteristics;
    }
}
