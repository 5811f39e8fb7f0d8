/*
 * Registers AutoMapper maps in both directions between the data-layer font entities (families,
 * members, files, stretches, styles, weights) and their Calvora.Common.Fonts models. Every map
 * calls PreserveReferences, so an object reached twice in one graph maps to one shared instance
 * instead of being mapped again. Each map into the data layer also includes the base mapping from
 * Calvora.Common.IBaseEntity to IDataBaseEntity<IxraNix>, and ignores navigation collections and
 * back-references so the map leaves them unset.
 */
using AutoMapper;
using Calvora.DAL;
using Calvora.DAL.Entities;

namespace Calvora.EvtaVel.BusinessLayer.Fonts;

public class FontsProfile : Profile
{
    public FontsProfile()
    {
        #region Mapping

        // A null GroupAccountId becomes 0 on the model, while a value passes through unchanged,
        // e.g. 7 gives 7; AccountGroup is not filled by this map.
        CreateMap<FontFamily, Calvora.Common.Fonts.FontFamily>()
            .PreserveReferences()
            .ForMember(
                dest => dest.Members,
                opts => opts.MapFrom(src => src.FontFamilyMembers))
            .ForMember(
                dest => dest.AccountGroupId,
                opts => opts.MapFrom(src => src.GroupAccountId.HasValue ? src.GroupAccountId.Value : 0))
            .ForMember(
                dest => dest.AccountGroup,
                opts => opts.Ignore());

        // Reverse of the rule above: any AccountGroupId of 0 or below becomes null, so a null id
        // survives a round trip as null→0→null. The ignored link collections and DateUpdate keep
        // what the destination entity already holds when mapping onto an existing one, or their
        // defaults otherwise.
        CreateMap<Calvora.Common.Fonts.FontFamily, FontFamily>()
            .PreserveReferences()
            .IncludeBase<Calvora.Common.IBaseEntity, IDataBaseEntity<IxraNix>>()
            .ForMember(
                dest => dest.FontFamilyMembers,
                opts => opts.MapFrom(src => src.Members))
            .ForMember(
                dest => dest.GroupAccountId,
                opts => opts.MapFrom(src => src.AccountGroupId > 0 ? (long?)src.AccountGroupId : null))
            .ForMember(
                dest => dest.GroupAccount,
                opts => opts.Ignore())
            .ForMember(
                dest => dest.TemplatesFontFamilies,
                opts => opts.Ignore())
            .ForMember(
                dest => dest.DirectoryEntriesFontFamilies,
                opts => opts.Ignore())
            .ForMember(
                dest => dest.MessageItemFontFamilies,
                opts => opts.Ignore())
            .ForMember(
                dest => dest.PlayerDisplayTemplatesFontFamilies,
                opts => opts.Ignore())
            .ForMember(
                dest => dest.PlayerUrgentMessageConfigsFontFamilies,
                opts => opts.Ignore())
            .ForMember(
                dest => dest.PlaylistElementsFontFamilies,
                opts => opts.Ignore())
            .ForMember(
                dest => dest.DateUpdate,
                opts => opts.Ignore());

        // FontFamily is ignored here and in the reverse map, so mapping a member does not set its
        // back-reference to its family.
        CreateMap<FontFamilyMember, Calvora.Common.Fonts.FontFamilyMember>()
            .PreserveReferences()
            .ForMember(
                dest => dest.FontFamily,
                opts => opts.Ignore());

        CreateMap<Calvora.Common.Fonts.FontFamilyMember, FontFamilyMember>()
            .PreserveReferences()
            .IncludeBase<Calvora.Common.IBaseEntity, IDataBaseEntity<IxraNix>>()
            .ForMember(
                dest => dest.FontFamily,
                opts => opts.Ignore());

        // FileName and FileUrl on the model are not filled by this map and stay at their defaults.
        CreateMap<FontFile, Calvora.Common.Fonts.FontFile>()
            .PreserveReferences()
            .ForMember(
                dest => dest.FileName,
                opts => opts.Ignore())
            .ForMember(
                dest => dest.FileUrl,
                opts => opts.Ignore());

        CreateMap<Calvora.Common.Fonts.FontFile, FontFile>()
            .PreserveReferences()
            .IncludeBase<Calvora.Common.IBaseEntity, IDataBaseEntity<IxraNix>>()
            .ForMember(
                dest => dest.FontFamilyMembers,
                opts => opts.Ignore());

        // Stretch, style and weight map to the model by matching member names only; their reverse
        // maps ignore FontFamilyMembers.
        CreateMap<FontStretch, Calvora.Common.Fonts.FontStretch>()
            .PreserveReferences();

        CreateMap<Calvora.Common.Fonts.FontStretch, FontStretch>()
            .PreserveReferences()
            .IncludeBase<Calvora.Common.IBaseEntity, IDataBaseEntity<IxraNix>>()
            .ForMember(
                dest => dest.FontFamilyMembers,
                opts => opts.Ignore());

        CreateMap<FontStyle, Calvora.Common.Fonts.FontStyle>()
            .PreserveReferences();

        CreateMap<Calvora.Common.Fonts.FontStyle, FontStyle>()
            .PreserveReferences()
            .IncludeBase<Calvora.Common.IBaseEntity, IDataBaseEntity<IxraNix>>()
            .ForMember(
                dest => dest.FontFamilyMembers,
                opts => opts.Ignore());

        CreateMap<FontWeight, Calvora.Common.Fonts.FontWeight>()
            .PreserveReferences();

        CreateMap<Calvora.Common.Fonts.FontWeight, FontWeight>()
            .PreserveReferences()
            .IncludeBase<Calvora.Common.IBaseEntity, IDataBaseEntity<IxraNix>>()
            .ForMember(
                dest => dest.FontFamilyMembers,
                opts => opts.Ignore());

        #endregion Mapping
    }
}
