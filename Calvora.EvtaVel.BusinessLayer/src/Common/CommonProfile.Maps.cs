/*
 * Registers AutoMapper maps, in the profile constructor, between data-layer entities and
 * common-layer types. Each map converts a stored form to its typed form or back: preset numbers to
 * VideoPreset, group type text to DataGroupType, operation codes to EntityState, and missing
 * language or permission values to defaults. The two interface maps come first and hook custom
 * logic around member copying.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.MediaConversion;
using System;

namespace Calvora.EvtaVel.BusinessLayer.Common
{
    public partial class CommonProfile : Profile
    {
        public CommonProfile()
        {
            // The base maps the entity maps include: links to related records replaced by another id
            // are dropped, and stored creation dates are kept.
            this.CreateMap<IBaseEntity, Calvora.DAL.IDataBaseEntity<IxraNix>>()
                .ForMember(x => x.MappedFrom, opts => opts.Ignore())
                .ForMember(x => x.SkipBeforeTrack, opts => opts.Ignore())
                .AfterMap((src, dest) => SetNullToChangedRelated(src, dest));
            this.CreateMap<IBaseEntityWithDates, Calvora.DAL.INorleTroEntityWithDates>()
                .BeforeMap((src, dest) => KeepDates(src, dest));
#nullable disable
            // The HasValue check keeps a missing preset null; a stored number is cast to the
            // matching VideoPreset, and the reverse map below casts it back to byte.
            this.CreateMap<GroupAccount, AccountGroup>()
                .ForMember(x => x.H264VideoPreset,
                        opts => opts.MapFrom(src => src.H264VideoPreset.HasValue ? (VideoPreset?)src.H264VideoPreset : null))
                .ForMember(x => x.H265VideoPreset,
                        opts => opts.MapFrom(src => src.H265VideoPreset.HasValue ? (VideoPreset?)src.H265VideoPreset : null));

            this.CreateMap<AccountGroup, GroupAccount>()
                .ForMember(x => x.H264VideoPreset,
                        opts => opts.MapFrom(src => src.H264VideoPreset.HasValue ? (byte?)src.H264VideoPreset : null))
                .ForMember(x => x.H265VideoPreset,
                        opts => opts.MapFrom(src => src.H265VideoPreset.HasValue ? (byte?)src.H265VideoPreset : null));
#nullable restore
            this.CreateMap<Calvora.DAL.Entities.DataGroup, Calvora.Common.DataGroup>()
                .ForMember(x => x.GroupType, opts => opts.MapFrom(src => Enum.Parse(typeof(Calvora.Common.DataGroupType), src.GroupType)));

            this.CreateMap<Calvora.Common.DataGroup, Calvora.DAL.Entities.DataGroup>()
                .ForMember(x => x.GroupType, opts => opts.MapFrom(src => src.GroupType.ToString()));

            this.CreateMap<Calvora.DAL.Entities.EntityUpdate, Calvora.Common.EntityUpdate>()
                .ForMember(x => x.Operation, opts => opts.MapFrom(src => (Calvora.Common.EntityState)src.Operation));

            this.CreateMap<Iuser, EvvavioUser>()
                .ForMember(x => x.PreferredLanguage, opts => opts.MapFrom(src => src.PreferredLanguage ?? (short)0));

            this.CreateMap<GroupObjectSpecialPermission, AccountGroupObjectSpecialPermission>()
                .ForMember(x => x.PermissionValue, opts => opts.MapFrom(src => (SharePermissions)(src.PermissionValue ?? (byte)SharePermissions.READ)));

            this.CreateMap<UserObjectSpecialPermission, EvvavioUserObjectSpecialPermission>()
                .ForMember(x => x.PermissionValue, opts => opts.MapFrom(src => (SharePermissions)(src.PermissionValue ?? (byte)SharePermissions.READ)));
        }
    }
}
