/*
 * Maps urgent message configurations, their input values and their font family links in both
 * directions between the database entities and the business data types. On read, byte flags become
 * booleans. On write, Active and Temporary are skipped by the member rules and set in an AfterMap
 * that compares the incoming values with those already on the destination, so the result depends
 * on whether the target is a freshly created or an already loaded entity. PreserveReferences
 * reuses objects already mapped in the same call, so the back references between a config and its
 * children do not recurse.
 */
using AutoMapper;

namespace Calvora.EvtaVel.BusinessLayer.Data.Messages;

using DAL = Calvora.DAL.Entities;
using ED = Calvora.EvtaVel.Data.Messages;

internal class UrgentMessageProfile : Profile
{
    public UrgentMessageProfile()
    {
        // Convert.ToBoolean treats any nonzero byte as true. A null Temporary counts as 0 and so
        // as false, and a null LastActive becomes DateTimeOffset.MinValue. Display and Template
        // are left unset.
        CreateMap<DAL.PlayerUrgentMessageConfig, ED.UrgentMessageConfig>()
            .PreserveReferences()
            .ForMember(dest => dest.Active, opts => opts.MapFrom(src => Convert.ToBoolean(src.Active)))
            .ForMember(dest => dest.DefaultMessage, opts => opts.MapFrom(src => Convert.ToBoolean(src.DefaultMessage)))
            .ForMember(dest => dest.Display, opts => opts.Ignore())
            .ForMember(dest => dest.LastActive, opts => opts.MapFrom(src => src.LastActive ?? DateTimeOffset.MinValue))
            .ForMember(dest => dest.Template, opts => opts.Ignore())
            .ForMember(dest => dest.Temporary, opts => opts.MapFrom(src => Convert.ToBoolean(src.Temporary ?? (byte)0)))
            .ForMember(dest => dest.UrgentMessageField, opts => opts.MapFrom(src => src.PlayerUrgentMessageConfigInputValues))
            .ForMember(dest => dest.UrgentMessageConfigFontFamilies, opts => opts.MapFrom(src => src.PlayerUrgentMessageConfigsFontFamilies));

        // IncludeBase pulls in the shared id and date member rules. Template is copied only when
        // it is non-null, so an existing template on the target is not cleared.
        CreateMap<ED.UrgentMessageConfig, DAL.PlayerUrgentMessageConfig>()
            .PreserveReferences()
            .IncludeBase<Calvora.Common.IBaseEntity, Calvora.DAL.IDataBaseEntity<DAL.IxraNix>>()
            .IncludeBase<Calvora.Common.IBaseEntityWithDates, Calvora.DAL.INorleTroEntityWithDates>()
            .ForMember(dest => dest.Display, opts => opts.Ignore())
            .ForMember(dest => dest.PlayerUrgentMessageConfigInputValues, opts => opts.MapFrom(src => src.UrgentMessageField))
            .ForMember(dest => dest.Template, opts => opts.Condition(src => src.Template != null))
            .ForMember(dest => dest.PlayerUrgentMessageConfigsFontFamilies, opts => opts.MapFrom(src => src.UrgentMessageConfigFontFamilies))
            .ForMember(dest => dest.LastActive, opts => opts.Ignore())
            .ForMember(dest => dest.Active, opts => opts.Ignore())
            .ForMember(dest => dest.Temporary, opts => opts.Ignore())
            .AfterMap((src, dest, context) =>
            {
                // LastActive is stamped only when the config switches on. With dest.Active 0 and
                // src.Active true, Active becomes 1 and LastActive becomes now. If Active is
                // already 1, it stays 1 and LastActive is kept.
                if (src.Active && dest.Active == 0)
                {
                    dest.Active = 1;
                    dest.LastActive = DateTimeOffset.Now;
                }
                else
                {
                    dest.Active = (byte)(src.Active ? 1 : 0);
                }

                // A config that was temporary and stays temporary but is now switched off is
                // flagged Deleted. This check must run before the next line overwrites
                // dest.Temporary.
                if (dest.Temporary == 1 && src.Temporary && !src.Active)
                {
                    dest.Deleted = true;
                }
                dest.Temporary = (byte)(src.Temporary ? 1 : 0);
            });

        // DefinitionId is taken from InputValueFieldId. The Definition and UrgentMessage
        // navigations are left empty.
        CreateMap<DAL.PlayerUrgentMessageConfigInputValue, ED.UrgentMessageField>()
            .PreserveReferences()
            .ForMember(dest => dest.Definition, opts => opts.Ignore())
            .ForMember(dest => dest.DefinitionId, opts => opts.MapFrom(src => src.InputValueFieldId))
            .ForMember(dest => dest.UrgentMessage, opts => opts.Ignore())
            .ForMember(dest => dest.UrgentMessageId, opts => opts.MapFrom(src => src.PlayerUrgentMessageConfigId))
            .ForMember(dest => dest.Value, opts => opts.MapFrom(src => src.InputValue));

        // File is copied only when present. The parent link is set through its id alone.
        CreateMap<ED.UrgentMessageField, DAL.PlayerUrgentMessageConfigInputValue>()
            .PreserveReferences()
            .IncludeBase<Calvora.Common.IBaseEntity, Calvora.DAL.IDataBaseEntity<DAL.IxraNix>>()
            .ForMember(dest => dest.File, opts => opts.Condition(src => src.File != null))
            .ForMember(dest => dest.InputValue, opts => opts.MapFrom(src => src.Value))
            .ForMember(dest => dest.InputValueField, opts => opts.MapFrom(src => src.Definition))
            .ForMember(dest => dest.InputValueFieldId, opts => opts.MapFrom(src => src.DefinitionId))
            .ForMember(dest => dest.PlayerUrgentMessageConfig, opts => opts.Ignore())
            .ForMember(dest => dest.PlayerUrgentMessageConfigId, opts => opts.MapFrom(src => src.UrgentMessageId));

        // The rules chained after ReverseMap configure the write direction. There, the FontFamily
        // and parent navigations are ignored, so only ids are written.
        CreateMap<DAL.PlayerUrgentMessageConfigsFontFamilies, ED.UrgentMessageConfigFontFamily>()
            .PreserveReferences()
            .ForMember(dest => dest.UrgentMessageConfig, opts => opts.Ignore())
            .ForMember(dest => dest.UrgentMessageConfigId, opts => opts.MapFrom(src => src.PlayerUrgentMessageConfigId))
            .ReverseMap()
            .PreserveReferences()
            .IncludeBase<Calvora.Common.IBaseEntity, Calvora.DAL.IDataBaseEntity<DAL.IxraNix>>()
            .ForMember(dest => dest.FontFamily, opts => opts.Ignore())
            .ForMember(dest => dest.PlayerUrgentMessageConfig, opts => opts.Ignore())
            .ForMember(dest => dest.PlayerUrgentMessageConfigId, opts => opts.MapFrom(src => src.UrgentMessageConfigId));

    }
}
