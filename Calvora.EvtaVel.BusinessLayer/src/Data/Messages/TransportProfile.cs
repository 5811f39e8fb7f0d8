/*
 * Defines AutoMapper maps in both directions between the persisted message-collection entity graph
 * and the matching Calvora.EvtaVel.Data.Transport types, covering collections, items with their
 * contents, dates and targets, display groups and the link rows that tie collections to languages,
 * display group collections, preview templates, libraries and data providers. All maps are
 * registered in the constructor, so they exist once AutoMapper builds its configuration from this
 * profile. Every map uses PreserveReferences, and child-to-parent navigations are ignored while
 * foreign-key ids still travel. Nullable group ids become 0 on the transport side and turn back
 * into null. Enum values cross as bytes, and link rows mapped back to entities are marked
 * Unchanged.
 */
using System;
using System.Linq;
using AutoMapper;
using Calvora.DAL;
using Calvora.DAL.Entities;
using File = Calvora.DAL.Entities.File;
using GroupAccount = Calvora.DAL.Entities.GroupAccount;
using DataGroup = Calvora.DAL.Entities.DataGroup;
using Calvora.EvtaVel.BusinessLayer.Util;
using Calvora.EvtaVel.Data;
using Calvora.Common;

namespace Calvora.EvtaVel.BusinessLayer.Data.Messages
{
    /// <summary>
    /// Holds no state of its own; the maps it registers apply to any mapper whose configuration
    /// adds this profile, and they stay fixed once that configuration is built.
    /// </summary>
    public class TransportProfile : Profile
    {
        /// <summary>
        /// Registers each map as a pair, entity to transport and transport to entity, either as two
        /// CreateMap calls or one CreateMap followed by ReverseMap. ForMember calls placed after
        /// ReverseMap configure only the reverse direction.
        /// </summary>
        public TransportProfile()
        {
            // Collection to transport. Items, display group collections, preview templates, parent
            // library links and data provider links are renamed to the transport member names and
            // mapped through the maps registered below. Nullable group ids collapse to 0, so a
            // null AccountGroupId arrives as 0. Languages flatten to a plain list of codes taken
            // from each language row's LanguageCode.
            CreateMap<TransportMessageCollection, Calvora.EvtaVel.Data.Transport.TransportMessageCollection>()
                .PreserveReferences()
                .ForMember(dest => dest.Messages,
                    opts => opts.MapFrom(src => src.TransportMessageItems))
                .ForMember(dest => dest.AccountGroupId,
                    opts => opts.MapFrom(src => src.AccountGroupId.HasValue ? (src.AccountGroupId.Value) : 0))
                .ForMember(dest => dest.DataGroupId,
                    opts => opts.MapFrom(src => src.DataGroupId.HasValue ? (src.DataGroupId.Value) : 0))
                .ForMember(dest => dest.LanguagesCodes,
                    opts => opts.MapFrom(src => src.TransportMessageCollectionLanguages.Select(c => c.LanguageCode).ToList()))
                .ForMember(dest => dest.DisplayGroupCollections,
                    opts => opts.MapFrom(src => src.TransportMessageCollectionDisplayGroupCollections))
                .ForMember(dest => dest.PreviewTemplates,
                    opts => opts.MapFrom(src => src.TransportMessageCollectionPreviewTemplates))
                .ForMember(dest => dest.MessageLibraries,
                    opts => opts.MapFrom(src => src.TransportMessageCollectionLibrariesParents))
                .ForMember(dest => dest.AccountGroup,
                    opts => opts.Ignore())
                .ForMember(dest => dest.DataProviderConfigurationTransportMessageCollections,
                    opts => opts.MapFrom(src => src.TransportMessageCollectionDataProviders));

            // Transport to collection, with the shared base-entity and date mappings pulled in
            // through IncludeBase. Group ids of 0 or less become null, so 0 from the forward map
            // returns as null and a stored 7 stays 7. The language rows are ignored here because
            // the AfterMap below is the only place that sets them. Child library links and the
            // AccountGroup and DataGroup navigations are not filled from the transport object.
            CreateMap<Calvora.EvtaVel.Data.Transport.TransportMessageCollection, TransportMessageCollection>()
                .PreserveReferences()
                .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
                .IncludeBase<IBaseEntityWithDates, INorleTroEntityWithDates>()
                .ForMember(dest => dest.TransportMessageItems,
                    opts => opts.MapFrom(src => src.Messages))
                .ForMember(dest => dest.TransportMessageCollectionDataProviders,
                    opts => opts.MapFrom(src => src.DataProviderConfigurationTransportMessageCollections))
                .ForMember(dest => dest.TransportMessageCollectionLibrariesChildren,
                    opts => opts.Ignore())
                .ForMember(dest => dest.TransportMessageCollectionLanguages,
                    opts => opts.Ignore())
                .ForMember(dest => dest.TransportMessageCollectionDisplayGroupCollections,
                    opts => opts.MapFrom(src => src.DisplayGroupCollections))
                .ForMember(dest => dest.TransportMessageCollectionPreviewTemplates,
                    opts => opts.MapFrom(src => src.PreviewTemplates))
                .ForMember(dest => dest.TransportMessageCollectionLibrariesParents,
                    opts => opts.MapFrom(src => src.MessageLibraries))
                .ForMember(dest => dest.AccountGroupId,
                    opts => opts.MapFrom(src =>
                        src.AccountGroupId > 0 ? (long?)src.AccountGroupId : null))
                .ForMember(dest => dest.DataGroupId,
                    opts => opts.MapFrom(src =>
                        src.DataGroupId > 0 ? (long?)src.DataGroupId : null))
                .ForMember(dest => dest.AccountGroup,
                    opts => opts.Ignore())
                .ForMember(dest => dest.DataGroup,
                    opts => opts.Ignore())
                .AfterMap((src, dest, context) =>
                {
                    // Merge the passed language codes into the existing language rows.
                    dest.TransportMessageCollectionLanguages = Util.CommonUtils.MergeList(
                        dest.TransportMessageCollectionLanguages,
                        src.LanguagesCodes.Select(l => new TransportMessageCollectionLanguage {
                            TransportMessageCollectionId = src.Id,
                            LanguageCode = l,
                            EntityState = src.EntityState
                        }).ToList());
                });

            // Item to transport. Contents, dates and targets go through their own maps below. The
            // byte MessageType is cast to the transport enum by numeric value, so a stored 2
            // becomes the enum member whose value is 2. The parent collection is ignored, so an
            // item never maps its collection again.
            CreateMap<TransportMessageItem, Calvora.EvtaVel.Data.Transport.TransportMessageItem>()
                .PreserveReferences()
                .ForMember(dest => dest.Content,
                    opts => opts.MapFrom(src => src.TransportMessageItemContents))
                .ForMember(dest => dest.Dates,
                    opts => opts.MapFrom(src => src.TransportMessageItemDates))
                .ForMember(dest => dest.Targets,
                    opts => opts.MapFrom(src => src.TransportMessageItemTargets))
                .ForMember(dest => dest.MessageType,
                    opts => opts.MapFrom(src => (Calvora.EvtaVel.Data.Transport.TransportMessageItemType)src.MessageType))
                .ForMember(dest => dest.TransportMessageCollection,
                    opts => opts.Ignore());

            // Transport to item. The enum is cast back to byte, the reverse of the forward cast,
            // so the numeric value round-trips unchanged. The parent collection is ignored here as
            // well; the item keeps only whatever foreign key the mapper copies by name.
            CreateMap<Calvora.EvtaVel.Data.Transport.TransportMessageItem, TransportMessageItem>()
                .PreserveReferences()
                .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
                .IncludeBase<IBaseEntityWithDates, INorleTroEntityWithDates>()
                .ForMember(dest => dest.TransportMessageItemContents,
                    opts => opts.MapFrom(src => src.Content))
                .ForMember(dest => dest.TransportMessageItemTargets,
                    opts => opts.MapFrom(src => src.Targets))
                .ForMember(dest => dest.TransportMessageItemDates,
                    opts => opts.MapFrom(src => src.Dates))
                .ForMember(dest => dest.MessageType,
                    opts => opts.MapFrom(src => (byte)src.MessageType))
                .ForMember(dest => dest.TransportMessageCollection,
                    opts => opts.Ignore());

            // Content to transport. The parent item id is mapped explicitly, while the navigation
            // back to the item is ignored to avoid walking up the graph.
            CreateMap<TransportMessageItemContent, Calvora.EvtaVel.Data.Transport.TransportMessageItemContent>()
                .PreserveReferences()
                .ForMember(dest => dest.TransportMessageItemId,
                    opts => opts.MapFrom(src => src.TransportMessageItemId))
                .ForMember(dest => dest.TransportMessageItem,
                    opts => opts.Ignore());

            // Transport to content. File is assigned only when the source File is not null, so
            // mapping onto an existing entity with a null File leaves that entity's File as it was
            // instead of clearing it.
            CreateMap<Calvora.EvtaVel.Data.Transport.TransportMessageItemContent, TransportMessageItemContent>()
                .PreserveReferences()
                .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
                .ForMember(dest => dest.TransportMessageItem,
                    opts => opts.Ignore())
                .ForMember(dest => dest.File,
                    opts => { opts.Condition(src => src.File != null); });


            // Date to transport. As with contents, only the parent item id crosses and the parent
            // navigation is ignored.
            CreateMap<TransportMessageItemDate, Calvora.EvtaVel.Data.Transport.TransportMessageItemDate>()
                .PreserveReferences()
                .ForMember(dest => dest.TransportMessageItemId,
                    opts => opts.MapFrom(src => src.TransportMessageItemId))
                .ForMember(dest => dest.TransportMessageItem,
                    opts => opts.Ignore());

            // Transport to date, with the shared base-entity mapping included and the parent item
            // navigation left unset.
            CreateMap<Calvora.EvtaVel.Data.Transport.TransportMessageItemDate, TransportMessageItemDate>()
                .PreserveReferences()
                .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
                .ForMember(dest => dest.TransportMessageItem,
                    opts => opts.Ignore());

            // Target to transport. The byte Type is cast to TransportMessageItemTargetType by
            // numeric value. The same enum is reused by display group targets further down.
            CreateMap<TransportMessageItemTarget, Calvora.EvtaVel.Data.Transport.TransportMessageItemTarget>()
                .PreserveReferences()
                .ForMember(dest => dest.TransportMessageItemId,
                    opts => opts.MapFrom(src => src.TransportMessageItemId))
                .ForMember(dest => dest.Type,
                    opts => opts.MapFrom(src => (Calvora.EvtaVel.Data.Transport.TransportMessageItemTargetType)src.Type))
                .ForMember(dest => dest.TransportMessageItem,
                    opts => opts.Ignore());

            // Transport to target. The enum is cast back to byte, keeping the stored value the
            // same as before the forward map.
            CreateMap<Calvora.EvtaVel.Data.Transport.TransportMessageItemTarget, TransportMessageItemTarget>()
                .PreserveReferences()
                .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
                .ForMember(dest => dest.Type,
                    opts => opts.MapFrom(src => (byte)src.Type))
                .ForMember(dest => dest.TransportMessageItem,
                    opts => opts.Ignore());

            // Display group to transport. Its target rows are renamed to Targets, and the owning
            // display group collection is ignored.
            CreateMap<TransportMessageDisplayGroup, Calvora.EvtaVel.Data.Transport.TransportMessageDisplayGroup>()
                .PreserveReferences()
                .ForMember(dest => dest.Targets,
                    opts => opts.MapFrom(src => src.TransportMessageDisplayGroupTargets))
                .ForMember(dest => dest.TransportMessageDisplayGroupCollection,
                    opts => opts.Ignore());

            // Transport to display group, including both shared base mappings. Targets map back to
            // the display group target rows, and the owning collection navigation stays unset.
            CreateMap<Calvora.EvtaVel.Data.Transport.TransportMessageDisplayGroup, TransportMessageDisplayGroup>()
                .PreserveReferences()
                .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
                .IncludeBase<IBaseEntityWithDates, INorleTroEntityWithDates>()
                .ForMember(dest => dest.TransportMessageDisplayGroupTargets,
                    opts => opts.MapFrom(src => src.Targets))
                .ForMember(dest => dest.TransportMessageDisplayGroupCollection,
                    opts => opts.Ignore());

            // Display group collection to transport. A null DataGroupId becomes 0, using the same
            // convention as the collection map above, and the DataGroup navigation is not copied.
            CreateMap<TransportMessageDisplayGroupCollection, Calvora.EvtaVel.Data.Transport.TransportMessageDisplayGroupCollection>()
                .PreserveReferences()
                .ForMember(dest => dest.Groups,
                    opts => opts.MapFrom(src => src.TransportMessageDisplayGroups))
                .ForMember(dest => dest.DataGroupId,
                    opts => opts.MapFrom(src => src.DataGroupId.HasValue ? (src.DataGroupId.Value) : 0))
                .ForMember(dest => dest.DataGroup,
                    opts => opts.Ignore());

            // Transport to display group collection. A DataGroupId of 0 or less becomes null. The
            // data provider links and the links back to message collections are ignored, so this
            // map never fills them, even when mapping onto an existing entity.
            CreateMap<Calvora.EvtaVel.Data.Transport.TransportMessageDisplayGroupCollection, TransportMessageDisplayGroupCollection>()
                .PreserveReferences()
                .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
                .IncludeBase<IBaseEntityWithDates, INorleTroEntityWithDates>()
                .ForMember(dest => dest.TransportMessageDisplayGroups,
                    opts => opts.MapFrom(src => src.Groups))
                .ForMember(dest => dest.DataGroupId,
                    opts => opts.MapFrom(src => src.DataGroupId > 0 ? (long?)src.DataGroupId : null))
                .ForMember(dest => dest.DataGroup,
                    opts => opts.Ignore())
                .ForMember(dest => dest.TransportMessageDisplayGroupCollectionDataProviders,
                    opts => opts.Ignore())
                .ForMember(dest => dest.TransportMessageCollectionDisplayGroupCollections,
                    opts => opts.Ignore());

            // Display group target to transport. The parent display group id is mapped explicitly,
            // and the Type byte is cast to the shared target enum.
            CreateMap<TransportMessageDisplayGroupTarget, Calvora.EvtaVel.Data.Transport.TransportMessageDisplayGroupTarget>()
                .PreserveReferences()
                .ForMember(dest => dest.TransportMessageDisplayGroupId,
                    opts => opts.MapFrom(src => src.TransportMessageDisplayGroupId))
                .ForMember(dest => dest.Type,
                    opts => opts.MapFrom(src => (Calvora.EvtaVel.Data.Transport.TransportMessageItemTargetType)src.Type))
                .ForMember(dest => dest.TransportMessageDisplayGroup,
                    opts => opts.Ignore());

            // Transport to display group target. Type is cast back to byte, and the parent display
            // group navigation is ignored.
            CreateMap<Calvora.EvtaVel.Data.Transport.TransportMessageDisplayGroupTarget, TransportMessageDisplayGroupTarget>()
                .PreserveReferences()
                .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
                .ForMember(dest => dest.Type,
                    opts => opts.MapFrom(src => (byte)src.Type))
                .ForMember(dest => dest.TransportMessageDisplayGroup,
                    opts => opts.Ignore());

            // Link between a collection and a data provider configuration. The provider navigation
            // is ignored both ways, while the collection navigation is mapped both ways.
            // PreserveReferences makes a collection already being mapped resolve to the same
            // instance. The reverse map stamps EntityState as Unchanged whatever the source
            // carries.
            CreateMap<TransportMessageCollectionDataProvider, DataProviderConfigurationTransportMessageCollection>()
                .PreserveReferences()
                .ForMember(dest => dest.DataProvider,
                    opts => opts.Ignore())
                .ForMember(dest => dest.TransportMessageCollection,
                    opts => opts.MapFrom(src => src.TransportMessageCollection))
                .ReverseMap()
                .PreserveReferences()
                .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
                .ForMember(dest => dest.DataProvider,
                    opts => opts.Ignore())
                .ForMember(dest => dest.TransportMessageCollection,
                    opts => opts.MapFrom(src => src.TransportMessageCollection))
                .ForMember(dest => dest.EntityState,
                    opts => opts.MapFrom(src => EntityState.Unchanged));

            // Link between a collection and a display group collection. The collection navigation
            // is ignored both ways. On the way back the row is marked Unchanged, so any change to
            // the row itself is not carried by its EntityState.
            CreateMap<TransportMessageCollectionDisplayGroupCollection, Calvora.EvtaVel.Data.Transport.TransportMessageCollectionDisplayGroupCollection>()
                .PreserveReferences()
                .ForMember(dest => dest.TransportMessageCollection,
                    opts => opts.Ignore())
                .ReverseMap()
                .PreserveReferences()
                .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
                .ForMember(dest => dest.TransportMessageCollection,
                    opts => opts.Ignore())
                .ForMember(dest => dest.EntityState,
                    opts => opts.MapFrom(src => EntityState.Unchanged));

            // Preview template link. The entity side names it PreviewTemplate and the transport
            // side names it Template. The collection navigation is ignored both ways, and rows
            // mapped back are marked Unchanged.
            CreateMap<TransportMessageCollectionPreviewTemplate, Calvora.EvtaVel.Data.Transport.TransportMessageCollectionTemplate>()
                .PreserveReferences()
                .ForMember(dest => dest.TransportMessageCollection,
                    opts => opts.Ignore())
                .ReverseMap()
                .PreserveReferences()
                .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
                .ForMember(dest => dest.TransportMessageCollection,
                    opts => opts.Ignore())
                .ForMember(dest => dest.EntityState,
                    opts => opts.MapFrom(src => EntityState.Unchanged));

            // Library link. The entity's TransportMessageCollectionLibraryNavigation and
            // TransportMessageCollectionLibraryId pair with the transport's
            // TransportMessageLibrary and TransportMessageLibraryId, and the reverse map repeats
            // the same pairs the other way. The owning collection navigation is ignored, and rows
            // mapped back are marked Unchanged.
            CreateMap<TransportMessageCollectionLibrary, Calvora.EvtaVel.Data.Transport.TransportMessageCollectionLibrary>()
                .PreserveReferences()
                .ForMember(dest => dest.TransportMessageCollection,
                    opts => opts.Ignore())
                .ForMember(dest => dest.TransportMessageLibrary,
                    opts => opts.MapFrom(src => src.TransportMessageCollectionLibraryNavigation))
                .ForMember(dest => dest.TransportMessageCollectionId,
                    opts => opts.MapFrom(src => src.TransportMessageCollectionId))
                .ForMember(dest => dest.TransportMessageLibraryId,
                    opts => opts.MapFrom(src => src.TransportMessageCollectionLibraryId))
                .ReverseMap()
                .PreserveReferences()
                .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
                .ForMember(dest => dest.TransportMessageCollection,
                    opts => opts.Ignore())
                .ForMember(dest => dest.TransportMessageCollectionLibraryNavigation,
                    opts => opts.MapFrom(src => src.TransportMessageLibrary))
                .ForMember(dest => dest.TransportMessageCollectionLibraryId,
                    opts => opts.MapFrom(src => src.TransportMessageLibraryId))
                .ForMember(dest => dest.EntityState,
                    opts => opts.MapFrom(src => EntityState.Unchanged));

            // Link between a display group collection and a data provider configuration, built the
            // same way as the collection data provider link above. The provider navigation is
            // ignored, the display group collection navigation is mapped both ways, and the
            // reverse map forces EntityState to Unchanged.
            CreateMap<Calvora.DAL.Entities.TransportMessageDisplayGroupCollectionDataProvider, DataProviderConfigurationTransportMessageDisplayGroupCollection>()
                .PreserveReferences()
                .ForMember(dest => dest.DataProvider,
                    opts => opts.Ignore())
                .ForMember(dest => dest.TransportMessageDisplayGroupCollection,
                    opts => opts.MapFrom(src => src.TransportMessageDisplayGroupCollection))
                .ReverseMap()
                .PreserveReferences()
                .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
                .ForMember(dest => dest.DataProvider,
                    opts => opts.Ignore())
                .ForMember(dest => dest.TransportMessageDisplayGroupCollection,
                    opts => opts.MapFrom(src => src.TransportMessageDisplayGroupCollection))
                .ForMember(dest => dest.EntityState,
                    opts => opts.MapFrom(src => EntityState.Unchanged));
        }
    }
}
