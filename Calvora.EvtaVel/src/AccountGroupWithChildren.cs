/*
 * Extends an account group with lists of everything it owns: sites, schedules, roles, users,
 * parkings, fonts, directories, tags, message collections, data groups, child account groups and
 * more. Each list is marked as a component related by Id and is left out of data-contract
 * serialization. Child account groups and data groups use the WithChildren types, so one instance
 * can carry a whole subtree. Every list starts empty rather than null, so code can add to it
 * without a null check.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Calvora.Common;
using Calvora.EvtaVel.Alerts;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Directory;
using Calvora.EvtaVel.Data.Messages;
using Calvora.EvtaVel.Data.Parkings;
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.Data.Transport;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Playlist.Tag;
using Calvora.EvtaVel.Products;
using Calvora.EvtaVel.Template;

namespace Calvora.EvtaVel
{
    [CopyRestrictions(CopyRestriction.Never)]
    public class AccountGroupWithChildren : AccountGroup
    {
        /// <summary>
        /// IgnoreDataMember keeps each of these lists out of data-contract serialization. An
        /// instance serialized that way therefore carries only the fields it inherits from
        /// AccountGroup.
        /// </summary>
        [IgnoreDataMember]
        [RelatedEntityList(RelationType.Component, "Id")]
        public List<Site> Sites { get; set; } = new List<Site>();

        [IgnoreDataMember]
        [RelatedEntityList(RelationType.Component, "Id")]
        public List<Schedule> Schedules { get; set; } = new List<Schedule>();

        [IgnoreDataMember]
        [RelatedEntityList(RelationType.Component, "Id")]
        public List<EvvavioRole> Roles { get; set; } = new List<EvvavioRole>();

        [IgnoreDataMember]
        [RelatedEntityList(RelationType.Component, "Id")]
        public List<Parking> Parkings { get; set; } = new List<Parking>();

        [IgnoreDataMember]
        [RelatedEntityList(RelationType.Component, "Id")]
        public List<ParkingUser> ParkingUsers { get; set; } = new List<ParkingUser>();

        [IgnoreDataMember]
        [RelatedEntityList(RelationType.Component, "Id")]
        public List<TemplateDataSource> TemplateDataSources { get; set; } = new List<TemplateDataSource>();

        [IgnoreDataMember]
        [RelatedEntityList(RelationType.Component, "Id")]
        public List<LoginProvider> LoginProviders { get; set; } = new List<LoginProvider>();

        [IgnoreDataMember]
        [RelatedEntityList(RelationType.Component, "Id")]
        public List<EvvavioUser> Users { get; set; } = new List<EvvavioUser>();

        [IgnoreDataMember]
        [RelatedEntityList(RelationType.Component, "Id")]
        public List<Calvora.Common.Fonts.FontFamily> FontFamilies { get; set; } = new List<Calvora.Common.Fonts.FontFamily>();

        [IgnoreDataMember]
        [RelatedEntityList(RelationType.Component, "Id")]
        public List<Calvora.EvtaVel.Data.Directory.Directory> Directories { get; set; } = new List<Calvora.EvtaVel.Data.Directory.Directory>();

        /// <summary>
        /// Each DataGroupWithChildren can hold further data groups, so this list is the root of a
        /// second tree of folders under the account.
        /// </summary>
        [IgnoreDataMember]
        [RelatedEntityList(RelationType.Component, "Id")]
        public List<DataGroupWithChildren> DataGroups { get; set; } = new List<DataGroupWithChildren>();

        [IgnoreDataMember]
        [RelatedEntityList(RelationType.Component, "Id")]
        public List<TagDefinition> Tags { get; set; } = new List<TagDefinition>();

        [IgnoreDataMember]
        [RelatedEntityList(RelationType.Component, "Id")]
        public List<MessageCollection> MessageCollections { get; set; } = new List<MessageCollection>();

        /// <summary>
        /// TransportMessageCollection is also listed on DataGroupWithChildren, so entities of this
        /// type can hang directly off an account or off one of its data groups.
        /// </summary>
        [IgnoreDataMember]
        [RelatedEntityList(RelationType.Component, "Id")]
        public List<TransportMessageCollection> TransportMessageCollections { get; set; } = new List<TransportMessageCollection>();

        /// <summary>
        /// The list has the class's own type, so the structure is recursive. Code that walks it
        /// goes as deep as the nesting. If a group appears among its own descendants, such a walk
        /// would loop.
        /// </summary>
        [IgnoreDataMember]
        [RelatedEntityList(RelationType.Component, "Id")]
        public List<AccountGroupWithChildren> AccountGroups { get; set; } = new List<AccountGroupWithChildren>();

        [IgnoreDataMember]
        [RelatedEntityList(RelationType.Component, "Id")]
        public List<AccountGroupObjectSpecialPermission> SpecialPermissions { get; set; } = new List<AccountGroupObjectSpecialPermission>();

        [IgnoreDataMember]
        [RelatedEntityList(RelationType.Component, "Id")]
        public List<ThresholdsConfiguration> ThresholdsConfigurations { get; set; } = new List<ThresholdsConfiguration>();
    }
}
