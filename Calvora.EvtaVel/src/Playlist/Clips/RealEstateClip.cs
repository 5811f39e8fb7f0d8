using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.RealEstate;
using Newtonsoft.Json;

namespace Calvora.EvtaVel.Playlist.Clips
{
    /// <summary>
    /// A real estate clip; its sub type picks the kind of transactions data it shows.
    /// </summary>
    [DataProviderInterface(typeof(IRealEstateClipTransactionsDataProvider), PlaylistClipSubType.RealEstateTransactionCount)]
    [DataProviderInterface(typeof(IRealEstateClipTopAgentsDataProvider), PlaylistClipSubType.RealEstateTopAgents)]
    [DataProviderInterface(typeof(IRealEstateClipTopOfficesDataProvider), PlaylistClipSubType.RealEstateTopOffices)]
    [ClipType(PlaylistClipType.RealEstate)]
    public class RealEstateClip : Clip
    {
        public static bool ValidateType(PlaylistClipType clipType, string clipSubType = null) => clipType == PlaylistClipType.RealEstate;

        public RealEstateClip() : base(PlaylistClipType.RealEstate)
        {
        }

        [JsonConstructor]
        public RealEstateClip(PlaylistClipSubType subType) : base(PlaylistClipType.RealEstate, subType)
        {
        }

        public override bool UseData => true;

        /// <summary>
        /// The data's identifier: its sub type, provider and filters, the filters sorted so the same set in any
        /// order gives the same identifier.
        /// </summary>
        protected override string UniqueIdentifier => $"RealEstate_{ClipSubType}_{DataProviderId}_{UseTemplateFilters}_{string.Join("_", Filters.Select(f => f.ToString()).OrderBy(s => s))}";

        /// <summary>
        /// When set, the filters of Component are used for the agents instead of Filters.
        /// </summary>
        public bool UseTemplateFilters { get; set; }

        [RelatedEntityList(RelationType.Child, "RealEstateClipId")]
        public List<ImmoDataFilter> Filters { get; set; } = new List<ImmoDataFilter>();

        public ImmoOrderBy ClipDataOrderBy { get; set; }

        [IgnoreDataMember]
        public RealEstateComponent Component { get; set; }

        /// <summary>
        /// The group's members, offices and listings the transactions are matched against.
        /// </summary>
        [RelatedEntity(RelationType.Requirement, true)]
        [IgnoreDataMember]
        public RealEstateGroupData Data { get; set; }
    }

    /// <summary>
    /// Base of the data built from a real estate clip's transactions.
    /// </summary>
    public abstract class BaseRealEstateTransactionsDatasourceData : RealEstateDatasourceData
    {
        protected RealEstateClip clip;

        protected BaseRealEstateTransactionsDatasourceData(RealEstateClip clip) : base(clip)
        {
            this.clip = clip;
        }
    }
}
