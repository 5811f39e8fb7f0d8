/*
 * Defines two-way AutoMapper maps between the database entities and the business data classes for
 * parkings, their alert emails, entries, users and the user-to-parking links. Each forward map
 * converts storage encodings into business types: integer flags become booleans, nullable ids
 * become zero, and a byte becomes a status enum. Each ReverseMap converts them back and pulls
 * shared entity fields from base maps through IncludeBase. PreserveReferences on both directions
 * lets graphs that link back to a parent reuse the instances already mapped.
 */
using AutoMapper;
using Calvora.EvtaVel.BusinessLayer.Util;
using Calvora.EvtaVel.Data.Parkings;
using Calvora.DAL.Entities;
using System.Linq;
using Calvora.Common;
using Calvora.DAL;

namespace Calvora.EvtaVel.BusinessLayer.Data.Parkings
{
    public class ParkingsProfile : Profile
    {
        public ParkingsProfile()
        {
            // Active and Blocked become true only when exactly 1 (a stored 2 reads as false) and
            // are written back as 1 or 0. A null group account id reads as 0, and on the way back
            // any id of 0 or less is stored as null.
            CreateMap<Calvora.DAL.Entities.Parking, Calvora.EvtaVel.Data.Parkings.Parking>()
                .PreserveReferences()
                .ForMember(dest => dest.Active, opts => opts.MapFrom(src => src.Active == 1))
                .ForMember(dest => dest.Blocked, opts => opts.MapFrom(src => src.Blocked == 1))
                .ForMember(dest => dest.GPSLatitude, opts => opts.MapFrom(src => src.GPSCoordLat))
                .ForMember(dest => dest.GPSLongitude, opts => opts.MapFrom(src => src.GPSCoordLong))
                .ForMember(dest => dest.AccountGroupId, opts => opts.MapFrom(src => src.GroupAccountId ?? 0L))
                .ForMember(dest => dest.AccountGroup, opts => opts.Ignore())
                .ReverseMap()
                .PreserveReferences()
                .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
                .IncludeBase<IBaseEntityWithDates, INorleTroEntityWithDates>()
                .ForMember(dest => dest.Active, opts => opts.MapFrom(src => src.Active ? 1 : 0))
                .ForMember(dest => dest.Blocked, opts => opts.MapFrom(src => src.Blocked ? 1 : 0))
                .ForMember(dest => dest.GPSCoordLat, opts => opts.MapFrom(src => src.GPSLatitude))
                .ForMember(dest => dest.GPSCoordLong, opts => opts.MapFrom(src => src.GPSLongitude))
                .ForMember(dest => dest.GroupAccountId, opts => opts.MapFrom(src => src.AccountGroupId > 0 ? src.AccountGroupId : (long?)null))
                .ForMember(dest => dest.GroupAccount, opts => opts.Ignore())
                .ForMember(dest => dest.ParkingKey, opts => opts.Ignore()) // Handled in AfterMap
                .ForMember(dest => dest.LastAlertSent, opts => opts.Ignore()) // Handled in AfterMap
                .ForMember(dest => dest.ParkingAlertEmails, opts => opts.MapFrom(src => src.ParkingAlertEmails))
                .AfterMap((src, dest, context) =>
                {
                    // ParkingKey is excluded from member mapping, so an entity that already holds
                    // a key keeps it; only an empty or null key takes the value from the source.
                    if (string.IsNullOrEmpty(dest.ParkingKey))
                    {
                        dest.ParkingKey = src.ParkingKey;
                    }
                    // LastAlertSent follows the same rule: an existing timestamp on the entity is
                    // kept and is overwritten only when it has no value.
                    if (!dest.LastAlertSent.HasValue)
                    {
                        dest.LastAlertSent = src.LastAlertSent;
                    }
                });

            // The back-reference to the parking is not mapped, so an alert email keeps only its
            // own fields and the parking is reached from the parent side.
            CreateMap<Calvora.DAL.Entities.ParkingAlertEmail, Calvora.EvtaVel.Data.Parkings.ParkingAlertEmail>()
                .PreserveReferences()
                .ForMember(dest => dest.Parking, opts => opts.Ignore())
                .ReverseMap()
                .PreserveReferences()
                .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>();

            // Status is stored as a byte and cast directly to and from the enum, so stored numbers
            // must match the enum's underlying values. A null user id reads as 0, and 0 or a
            // negative id is written back as null.
            CreateMap<Calvora.DAL.Entities.ParkingEntry, Calvora.EvtaVel.Data.Parkings.ParkingEntry>()
                .PreserveReferences()
                .ForMember(dest => dest.Parking, opts => opts.Ignore())
                .ForMember(dest => dest.Status, opts => opts.MapFrom(src => (Calvora.EvtaVel.Data.Parkings.ParkingStatus)src.Status))
                .ForMember(dest => dest.ParkingUserId, opts => opts.MapFrom(src => src.ParkingUserId ?? 0))
                .ReverseMap()
                .PreserveReferences()
                .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
                .ForMember(dest => dest.Parking, opts => opts.Ignore())
                .ForMember(dest => dest.Status, opts => opts.MapFrom(src => (byte)src.Status))
                .ForMember(dest => dest.ParkingUserId, opts => opts.MapFrom(src => src.ParkingUserId > 0 ? src.ParkingUserId : (long?)null));

            // Unlike Parking, the account group id is copied directly in both directions without
            // turning null into zero.
            CreateMap<Calvora.DAL.Entities.ParkingUser, Calvora.EvtaVel.Data.Parkings.ParkingUser>()
                .PreserveReferences()
                .ForMember(dest => dest.Parkings, opts => opts.MapFrom(src => src.ParkingUserParkings))
                .ForMember(dest => dest.AccountGroupId, opts => opts.MapFrom(src => src.GroupAccountId))
                .ForMember(dest => dest.AccountGroup, opts => opts.Ignore())
                .ReverseMap()
                .PreserveReferences()
                .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
                .IncludeBase<IBaseEntityWithDates, INorleTroEntityWithDates>()
                .ForMember(dest => dest.ParkingUserParkings, opts => opts.MapFrom(src => src.Parkings))
                .ForMember(dest => dest.GroupAccountId, opts => opts.MapFrom(src => src.AccountGroupId))
                .ForMember(dest => dest.GroupAccount, opts => opts.Ignore())
                .AfterMap((src, dest, context) =>
                {
                    // One new link row per source parking is built, carrying the user's id and
                    // marked Added, then combined with the entity's current links by MergeList.
                    // Select is called on src.Parkings, so it must not be null.
                    dest.ParkingUserParkings = CommonUtils.MergeList(dest.ParkingUserParkings, src.Parkings.Select(p => new Calvora.DAL.Entities.ParkingUserParking
                    {
                        ParkingUserId = src.Id,
                        ParkingId = p.ParkingId,
                        EntityState = Calvora.Common.EntityState.Added
                    }).ToList());
                });

            // The forward map ignores both navigation properties, while the reverse ignores only
            // Parking.
            CreateMap<Calvora.DAL.Entities.ParkingUserParking, Calvora.EvtaVel.Data.Parkings.ParkingUserParking>()
                .PreserveReferences()
                .ForMember(dest => dest.ParkingUser, opts => opts.Ignore())
                .ForMember(dest => dest.Parking, opts => opts.Ignore())
                .ReverseMap()
                .PreserveReferences()
                .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
                .ForMember(dest => dest.Parking, opts => opts.Ignore());
        }
    }
}
