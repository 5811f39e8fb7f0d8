/*
 * Registers AutoMapper maps between the database entities and the logging models for entity types,
 * application sessions, logs and entity names, in both directions. Each map is declared from the
 * entity side and then reversed with ReverseMap, so every setting after ReverseMap governs writing
 * a logging model into an entity. PreserveReferences makes AutoMapper reuse objects already mapped
 * within one call, which keeps graphs with back-references from recursing.
 */
using System;
using AutoMapper;
using Calvora.Common.Logging;
using Calvora.DAL.Entities;

namespace Calvora.EvtaVel.BusinessLayer.Logs
{
    public class LogProfile : Profile
    {
        public LogProfile()
        {
            // IncludeBase brings in the member settings of the map between the two base interfaces
            // for the reverse direction.
            CreateMap<Calvora.DAL.Entities.EntityType, Calvora.Common.Logging.EntityType>()
                .PreserveReferences()
                .ReverseMap()
                .PreserveReferences()
                .IncludeBase<Calvora.Common.IBaseEntity, Calvora.DAL.IDataBaseEntity<IxraNix>>()
                .ForMember(dest => dest.ApplicationSessions, opts =>
                {
                    // Ignoring the collections leaves whatever the destination entity already
                    // holds instead of overwriting it.
                    opts.Ignore();
                })
                .ForMember(dest => dest.Logs, opts =>
                {
                    opts.Ignore();
                })
                .ForMember(dest => dest.LogsEntityNames, opts =>
                {
                    opts.Ignore();
                })
                ;

            CreateMap<Calvora.DAL.Entities.ApplicationSession, Calvora.Common.Logging.ApplicationSession>()
                .PreserveReferences()
                .ForMember(dest => dest.OwnerType, opts =>
                {
                    // The entity stores the owner type as a byte; this cast turns it into the
                    // enum, and the reverse map casts it back.
                    opts.MapFrom(src => (OwnerType)src.OwnerType);
                })
                .ReverseMap()
                .PreserveReferences()
                .IncludeBase<Calvora.Common.IBaseEntity, Calvora.DAL.IDataBaseEntity<IxraNix>>()
                .ForMember(dest => dest.Children, opts =>
                {
                    opts.Ignore();
                })
                .ForMember(dest => dest.Logs, opts =>
                {
                    opts.Ignore();
                })
                .ForMember(dest => dest.OwnerType, opts =>
                {
                    opts.MapFrom(src => (byte)src.OwnerType);
                })
                .ForMember(dest => dest.ParentSession, opts =>
                {
                    opts.Ignore();
                })
                .BeforeMap((src, dest, context) =>
                {
                    // This overwrites the source's start date with the stored entity's, so an
                    // existing start date is kept. A new entity has none yet and takes the
                    // source's.
                    if (dest.StartDate != default) src.StartDate = dest.StartDate;
                })
                .AfterMap((src, dest, context) =>
                {
                    // EndDate is ignored as a member, so this is the only way this map sets it:
                    // the first time a model arrives with SourceEndDate, the entity gets the
                    // server's current time, and later maps leave that value untouched.
                    if (src.SourceEndDate.HasValue && !dest.EndDate.HasValue)
                    {
                        dest.EndDate = DateTimeOffset.Now;
                    }
                })
                .ForMember(dest => dest.EndDate, opts => { opts.Ignore(); })
                ;

            CreateMap<Calvora.DAL.Entities.Log, Calvora.Common.Logging.Log>()
                .PreserveReferences()
                .ForMember(dest => dest.LogCode, opts =>
                {
                    // LogCode is a long in the entity and is cast to the enum here, with the
                    // opposite cast in the reverse map.
                    opts.MapFrom(src => (LogCode)src.LogCode);
                }) // Des Id vers LogCode
                .ForMember(dest => dest.DetailsDictionnary, opts =>
                {
                    // DetailsDictionnary is not filled from the entity by this map.
                    opts.Ignore();
                })
                .ReverseMap()
                .PreserveReferences()
                .IncludeBase<Calvora.Common.IBaseEntity, Calvora.DAL.IDataBaseEntity<IxraNix>>()
                .ForMember(dest => dest.LogCode, opts =>
                {
                    opts.MapFrom(src => (long)src.LogCode);
                }) // De LogCode vers Log Code
                .ForMember(dest => dest.CreationDate, opts =>
                {
                    opts.Ignore(); // DateTime already specified at log creation
                })
                ;

            // Entity names map both ways with only the base interface settings.
            CreateMap<Calvora.DAL.Entities.LogsEntityName, Calvora.Common.Logging.LogsEntityName>()
                .PreserveReferences()
                .ReverseMap()
                .PreserveReferences()
                .IncludeBase<Calvora.Common.IBaseEntity, Calvora.DAL.IDataBaseEntity<IxraNix>>()
                ;

        }
    }
}
