/*
 * Extends a data group with lists of the content it holds and of nested data groups. It also maps
 * an entity's runtime type to the DataGroupType under which that kind of entity is filed. The
 * lists follow the same pattern as on the account side: empty by default, related by Id, and left
 * out of data-contract serialization. GetGroupTypeByEntity is static and does not use those lists.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Calvora.Common;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Messages;
using Calvora.EvtaVel.Data.Transport;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Files;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Products;
using Calvora.EvtaVel.Template;

namespace Calvora.EvtaVel
{
    [CopyRestrictions(CopyRestriction.Never)]
    public class DataGroupWithChildren : DataGroup
    {
        /// <summary>
        /// Nested groups have this same type, so folders can go to any depth.
        /// </summary>
        [IgnoreDataMember]
        [RelatedEntityList(RelationType.Component, "Id")]
        public List<DataGroupWithChildren> DataGroups { get; set; } = new List<DataGroupWithChildren>();

        [IgnoreDataMember]
        [RelatedEntityList(RelationType.Component, "Id")]
        public List<ColorTheme> ColorThemes { get; set; } = new List<ColorTheme>();

        [IgnoreDataMember]
        [RelatedEntityList(RelationType.Component, "Id")]
        public List<DataProviderConfiguration> DataProviders { get; set; } = new List<DataProviderConfiguration>();

        [IgnoreDataMember]
        [RelatedEntityList(RelationType.Component, "Id")]
        public List<Calvora.EvtaVel.Files.File> Files { get; set; } = new List<Calvora.EvtaVel.Files.File>();

        [IgnoreDataMember]
        [RelatedEntityList(RelationType.Component, "Id")]
        public List<TemplateDefinition> Templates { get; set; } = new List<TemplateDefinition>();

        [IgnoreDataMember]
        [RelatedEntityList(RelationType.Component, "Id")]
        public List<PlaylistDefinition> Playlists { get; set; } = new List<PlaylistDefinition>();

        [IgnoreDataMember]
        [RelatedEntityList(RelationType.Component, "Id")]
        public List<DisplayScenario> DisplayScenarios { get; set; } = new List<DisplayScenario>();

        [IgnoreDataMember]
        [RelatedEntityList(RelationType.Component, "Id")]
        public List<TransportMessageDisplayGroupCollection> TransportMessageDisplayGroupCollections { get; set; } = new List<TransportMessageDisplayGroupCollection>();

        [IgnoreDataMember]
        [RelatedEntityList(RelationType.Component, "Id")]
        public List<TransportMessageCollection> TransportMessageCollections { get; set; } = new List<TransportMessageCollection>();

        /// <summary>
        /// Matches only the exact runtime type, so a subclass of any listed type falls through to
        /// OTHER. A null entity throws at the first GetType call. Site maps to sites even though
        /// this class has no Sites list; sites are held on AccountGroupWithChildren.
        /// </summary>
        public static DataGroupType GetGroupTypeByEntity(IBaseEntity entity)
        {
            // The checks run in order and the first match returns. For example, a File instance
            // returns files at once, and a TagDefinition matches none of them and reaches OTHER.
            if (entity.GetType() == typeof(Calvora.EvtaVel.Files.File))
            {
                return DataGroupType.files;
            }
            if (entity.GetType() == typeof(Site))
            {
                return DataGroupType.sites;
            }
            if (entity.GetType() == typeof(PlaylistDefinition))
            {
                return DataGroupType.playlists;
            }
            if (entity.GetType() == typeof(DisplayScenario))
            {
                return DataGroupType.scenarios;
            }
            if (entity.GetType() == typeof(TemplateDefinition))
            {
                return DataGroupType.templates;
            }
            if (entity.GetType() == typeof(ColorTheme))
            {
                return DataGroupType.colorThemes;
            }
            if (entity.GetType() == typeof(DataProviderConfiguration))
            {
                return DataGroupType.dataproviders;
            }
            if (entity.GetType() == typeof(TransportMessageDisplayGroupCollection))
            {
                return DataGroupType.transportdisplaygroupcollections;
            }
            if (entity.GetType() == typeof(TransportMessageCollection))
            {
                return DataGroupType.transportmessagecollections;
            }
            // OTHER is returned for every type not listed above. That includes
            // DataGroupWithChildren itself, even though this class keeps a list of them.
            return DataGroupType.OTHER;
        }
    }
}
