/*
 * Maps message data in both directions between the database entity types and the business-layer
 * message types: a collection of items, each item's input values and each item's font families.
 * Because collections hold items and items hold fields and font families, mapping a collection
 * maps its whole tree through these member maps. PreserveReferences makes an object that appears
 * more than once in one mapping call map to a single destination instance. Back-links to parents
 * and account groups are ignored, so callers must set them themselves.
 */
using AutoMapper;
using Calvora.EvtaVel.Data.Messages;

namespace Calvora.EvtaVel.BusinessLayer.Data.Messages
{
    public class MessageProfile : Profile
    {
        public MessageProfile() 
        {
            CreateMap<DAL.Entities.MessageCollection, EvtaVel.Data.Messages.MessageCollection>()
                .PreserveReferences()
                .ForMember(dest => dest.Messages, opts => opts.MapFrom(src => src.MessageItems))
                .ForMember(dest => dest.AccountGroupId, opts => opts.MapFrom(src => src.AccountGroupId.HasValue ? src.AccountGroupId.Value : 0))
                .ForMember(dest => dest.AccountGroup, opts => opts.Ignore())
                .ForMember(dest => dest.Generated, opts => opts.MapFrom(src => (MessageCollectionGenerated)src.Generated));

            CreateMap<EvtaVel.Data.Messages.MessageCollection, DAL.Entities.MessageCollection>()
                .PreserveReferences()
                .IncludeBase<Calvora.Common.IBaseEntity, DAL.IDataBaseEntity<DAL.Entities.IxraNix>>()
                .IncludeBase<Calvora.Common.IBaseEntityWithDates, DAL.INorleTroEntityWithDates>()
                .ForMember(dest => dest.MessageItems, opts => opts.MapFrom(src => src.Messages))
                .ForMember(dest => dest.AccountGroupId, opts => opts.MapFrom(src => src.AccountGroupId > 0 ? src.AccountGroupId : default(long?)))
                .ForMember(dest => dest.AccountGroup, opts => opts.Ignore())
                .ForMember(dest => dest.MessageClips, opts => opts.Ignore())
                .ForMember(dest => dest.Template, opts => opts.Condition(src => src.Template != null))
                .ForMember(dest => dest.Generated, opts => opts.MapFrom(src => (byte)src.Generated))
            ;

            CreateMap<DAL.Entities.MessageItem, EvtaVel.Data.Messages.MessageItem>()
                .PreserveReferences()
                .ForMember(dest => dest.Fields, opts => opts.MapFrom(src => src.MessageInputValues))
                .ForMember(dest => dest.Order, opts => opts.MapFrom(src => src.Position))
                .ForMember(dest => dest.MessageCollection, opts => opts.Ignore())
                .ForMember(dest => dest.MessageItemFontFamilies, opts => opts.MapFrom(src => src.MessageItemFontFamilies))
            ;

            CreateMap<EvtaVel.Data.Messages.MessageItem, DAL.Entities.MessageItem>()
                .PreserveReferences()
                .IncludeBase<Calvora.Common.IBaseEntity, DAL.IDataBaseEntity<DAL.Entities.IxraNix>>()
                .IncludeBase<Calvora.Common.IBaseEntityWithDates, DAL.INorleTroEntityWithDates>()
                .ForMember(dest => dest.MessageInputValues, opts => opts.MapFrom(src => src.Fields))
                .ForMember(dest => dest.MessageCollection, opts => opts.Ignore())
                .ForMember(dest => dest.IsPreview, opts => opts.Ignore())
                .ForMember(dest => dest.MessageClipItems, opts => opts.Ignore())
                .ForMember(dest => dest.Position, opts => opts.MapFrom(src => src.Order))
                .ForMember(dest => dest.MessageItemFontFamilies, opts => opts.MapFrom(src => src.MessageItemFontFamilies))
            ;

            CreateMap<DAL.Entities.MessageItemInputValue, MessageField>()
                .PreserveReferences()
                .ForMember(dest => dest.MessageId, opts => opts.MapFrom(src => src.MessageItemId))
                .ForMember(dest => dest.Value, opts => opts.MapFrom(src => src.InputValue))
                .ForMember(dest => dest.Definition, opts => opts.Ignore())
                .ForMember(dest => dest.Message, opts => opts.Ignore())
                .ForMember(dest => dest.DefinitionId, opts => opts.MapFrom(src => src.InputFieldId))
            ;

            CreateMap<MessageField, DAL.Entities.MessageItemInputValue>()
                .PreserveReferences()
                .IncludeBase<Calvora.Common.IBaseEntity, DAL.IDataBaseEntity<DAL.Entities.IxraNix>>()
                .ForMember(dest => dest.MessageItem, opts => opts.Ignore())
                .ForMember(dest => dest.MessageItemId, opts => opts.MapFrom(src => src.MessageId))
                .ForMember(dest => dest.InputValue, opts => opts.MapFrom(src => src.Value))
                .ForMember(dest => dest.InputField, opts => opts.MapFrom(src => src.Definition))
                .ForMember(dest => dest.InputFieldId, opts => opts.MapFrom(src => src.DefinitionId))
                .ForMember(dest => dest.File, opts => opts.Condition(src => src.File != null))
            ;

            CreateMap<DAL.Entities.MessageItemFontFamilies, EvtaVel.Data.Messages.MessageItemFontFamily>()
                .PreserveReferences()
                .ForMember(dest => dest.MessageItem, opts => opts.Ignore())
                .ReverseMap()
                .PreserveReferences()
                .IncludeBase<Calvora.Common.IBaseEntity, DAL.IDataBaseEntity<DAL.Entities.IxraNix>>()
                .ForMember(dest => dest.EntityState, opts => opts.MapFrom(src => Calvora.Common.EntityState.Unknown))
                .ForMember(dest => dest.MessageItem, opts => opts.Ignore());
        }
    }
}
