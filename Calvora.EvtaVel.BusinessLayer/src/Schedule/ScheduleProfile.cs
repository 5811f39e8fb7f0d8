/*
 * Converts schedules and their entries between database entities and the business data models, in
 * both directions, using AutoMapper. A generic Schedule map sets the shared rules: the schedule
 * type enum comes from EntityType, and a nullable group account id becomes 0 and turns back into
 * null. The directory, display on/off and upgrade schedule maps inherit those rules through
 * IncludeBase, then read their own ids from the matching one-to-one child entity on the Schedule
 * row. On the way back, the whole subtype model is mapped into that child entity, and the child's
 * EntityState is copied from the model. Byte columns become enums and back again by plain casts,
 * and subjects and categories with an Unknown state are turned into Modified.
 */
using System.Linq;
using AutoMapper;
using Calvora.Common;
using Calvora.DAL;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.Data.Directory;
using Calvora.EvtaVel.Data.Schedule;
using DirectorySchedule = Calvora.EvtaVel.Data.Schedule.DirectorySchedule;
using PlayerDisplayOnOffSchedule = Calvora.EvtaVel.Data.Schedule.PlayerDisplayOnOffSchedule;
using PlayerUpgradeSchedule = Calvora.EvtaVel.Data.Schedule.PlayerUpgradeSchedule;
using DirectoryScheduleEntry = Calvora.EvtaVel.Data.Schedule.DirectoryScheduleEntry;
using DirectoryScheduleEntrySubject = Calvora.EvtaVel.Data.Schedule.DirectoryScheduleEntrySubject;
using DirectoryScheduleEntryCategory = Calvora.EvtaVel.Data.Schedule.DirectoryScheduleEntryCategory;

namespace Calvora.EvtaVel.BusinessLayer.Schedule;

/// <summary>
/// Holds no state of its own; all the configuration it contributes is declared in the constructor.
/// </summary>
public class ScheduleProfile : Profile
{
    /// <summary>
    /// The subtype maps reuse the base Schedule and ScheduleEntry maps through IncludeBase, so
    /// changing a base map also changes every subtype that includes it.
    /// </summary>
    public ScheduleProfile()
    {
        // Schedule
        CreateMap<DAL.Entities.Schedule, EvtaVel.Data.Schedule.Schedule>()
            .PreserveReferences()
            .ForCtorParam("scheduleType", opts => opts.MapFrom(src => (ScheduleTypes) src.EntityType))
            .ForMember(dest => dest.AccountGroupId, opts => opts.MapFrom(src =>
                src.GroupAccountId.HasValue ? src.GroupAccountId.Value : 0))
            .ForMember(dest => dest.AccountGroup, opts => opts.Ignore())
            .ForMember(dest => dest.Entries, opts => opts.MapFrom(src => src.ScheduleEntries))
            .ReverseMap()
            .PreserveReferences()
            .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
            .IncludeBase<IBaseEntityWithDates, INorleTroEntityWithDates>()
            .ForMember(dest => dest.GroupAccountId, opts => opts.MapFrom(src =>
                src.AccountGroupId > 0 ? src.AccountGroupId : (long?) null))
            .ForMember(dest => dest.GroupAccount, opts => opts.Ignore())
            .ForMember(dest => dest.ScheduleEntries, opts => opts.MapFrom(src => src.Entries));

        // DirectorySchedule
        CreateMap<DAL.Entities.Schedule, DirectorySchedule>()
            .PreserveReferences()
            .IncludeBase<DAL.Entities.Schedule, EvtaVel.Data.Schedule.Schedule>()
            .ForMember(dest => dest.Id, opts => opts.MapFrom(src => src.DirectorySchedule.Id))
            .ForMember(dest => dest.DirectoryId, opts => opts.MapFrom(src => src.DirectorySchedule.DirectoryId))
            .ForMember(dest => dest.Directory, opts => opts.Ignore())
            .ForMember(dest => dest.SubjectTypes, opts => opts.Ignore())
            .ForMember(dest => dest.ResourceTypes, opts => opts.Ignore())
            .ForMember(dest => dest.Entries, opts => opts.MapFrom(src => src.ScheduleEntries))
            .AfterMap((src, dest, context) =>
            {
                // needed because subjec type and resource type on the entity is byte type, not enum
                foreach (var subjectType in src.DirectorySchedule.SubjectTypes)
                {
                    // SubjectTypes is ignored in the member mapping above, so it is filled only
                    // here. The stored byte is cast to the enum with the same numeric value. This
                    // relies on dest.SubjectTypes already being a non-null collection, and on
                    // src.DirectorySchedule being loaded; if that child entity is null, the loop
                    // throws.
                    dest.SubjectTypes.Add((DirectoryElementType) subjectType.SubjectType);
                }

                // Resource types follow the same rule as subject types: each byte row becomes one
                // enum value in the model's list, in source order.
                foreach (var resourceType in src.DirectorySchedule.ResourceTypes)
                {
                    // The cast keeps the number unchanged, so a stored byte of 3 becomes
                    // DirectoryElementType value 3 whether or not that value is named.
                    dest.ResourceTypes.Add((DirectoryElementType) resourceType.ResourceType);
                }
            })
            .ReverseMap()
            .PreserveReferences()
            .IncludeBase<EvtaVel.Data.Schedule.Schedule, DAL.Entities.Schedule>()
            .ForPath(dest => dest.DirectorySchedule.EntityState, opts => opts.MapFrom(src => src.EntityState))
            .ForMember(dest => dest.DirectorySchedule, opts => opts.MapFrom(src => src));

        // Builds the DirectorySchedule child entity from the model. The reverse Schedule map above
        // reaches this map through MapFrom(src => src), which passes in the whole model. Id and
        // DirectoryId are copied directly. The two type collections are ignored by member mapping
        // and rebuilt in AfterMap, because the entity stores them as rows with a byte column, not
        // as enums.
        CreateMap<DirectorySchedule, DAL.Entities.DirectorySchedule>()
            .PreserveReferences()
            .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
            .ForMember(dest => dest.Id, opts => opts.MapFrom(src => src.Id))
            .ForMember(dest => dest.DirectoryId, opts => opts.MapFrom(src => src.DirectoryId))
            .ForMember(dest => dest.Schedule, opts => opts.Ignore())
            .ForMember(dest => dest.SubjectTypes, opts => opts.Ignore())
            .ForMember(dest => dest.ResourceTypes, opts => opts.Ignore())
            .AfterMap((src, dest, context) =>
            {
                // Clearing first means that mapping onto an existing entity leaves exactly the
                // model's subject types. Without it, the old rows would stay and repeat values
                // would be added a second time.
                dest.SubjectTypes.Clear();
                foreach (var subjectType in src.SubjectTypes)
                {
                    // Each new row points back to dest, so the relationship is set without a
                    // separate id. Its state is Deleted when the model is Deleted and Modified in
                    // every other case. For example, a model in the Added state produces Modified
                    // rows.
                    dest.SubjectTypes.Add(new DAL.Entities.DirectoryScheduleSubjectType
                    {
                        DirectorySchedule = dest,
                        SubjectType = (byte) subjectType, EntityState = src.EntityState == EntityState.Deleted ? EntityState.Deleted : EntityState.Modified
                    });
                }

                // The resource types are cleared for the same reason as the subject types, so the
                // list after mapping matches src.ResourceTypes exactly.
                dest.ResourceTypes.Clear();
                foreach (var resourceType in src.ResourceTypes)
                {
                    // The state rule matches the subject rows: Deleted follows a deleted model,
                    // and anything else becomes Modified.
                    dest.ResourceTypes.Add(new DAL.Entities.DirectoryScheduleResourceType
                    {
                        DirectorySchedule = dest,
                        ResourceType = (byte) resourceType, EntityState = src.EntityState == EntityState.Deleted ? EntityState.Deleted : EntityState.Modified
                    });
                }
            });

        // PlayerDisplayOnOffSchedule
        CreateMap<DAL.Entities.Schedule, PlayerDisplayOnOffSchedule>()
            .PreserveReferences()
            .IncludeBase<DAL.Entities.Schedule, EvtaVel.Data.Schedule.Schedule>()
            .ForMember(dest => dest.Id, opts => opts.MapFrom(src => src.PlayerDisplayOnOffSchedule.ScheduleId))
            .ForMember(dest => dest.PlayerId, opts => opts.MapFrom(src => src.PlayerDisplayOnOffSchedule.PlayerId))
            .ForMember(dest => dest.Player, opts => opts.Ignore())
            .ReverseMap()
            .PreserveReferences()
            .IncludeBase<EvtaVel.Data.Schedule.Schedule, DAL.Entities.Schedule>()
            .ForPath(dest => dest.PlayerDisplayOnOffSchedule.EntityState, opts => opts.MapFrom(src => src.EntityState))
            .ForMember(dest => dest.PlayerDisplayOnOffSchedule, opts => opts.MapFrom(src => src));

        // Builds the display on/off child entity, which is keyed by its schedule's id, so the
        // model Id goes into ScheduleId. The Schedule and Player navigations are ignored, so only
        // the key and the matching scalar members are copied.
        CreateMap<PlayerDisplayOnOffSchedule, DAL.Entities.PlayerDisplayOnOffSchedule>()
            .PreserveReferences()
            .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
            .ForMember(dest => dest.ScheduleId, opts => opts.MapFrom(src => src.Id))
            .ForMember(dest => dest.Schedule, opts => opts.Ignore())
            .ForMember(dest => dest.Player, opts => opts.Ignore());

        // PlayerUpgradeSchedule
        CreateMap<DAL.Entities.Schedule, PlayerUpgradeSchedule>()
            .PreserveReferences()
            .IncludeBase<DAL.Entities.Schedule, EvtaVel.Data.Schedule.Schedule>()
            .ForMember(dest => dest.Id, opts => opts.MapFrom(src => src.PlayerUpgradeSchedule.ScheduleId))
            .ForMember(dest => dest.PlayerId, opts => opts.MapFrom(src => src.PlayerUpgradeSchedule.PlayerId))
            .ForMember(dest => dest.Player, opts => opts.Ignore())
            .ReverseMap()
            .PreserveReferences()
            .IncludeBase<EvtaVel.Data.Schedule.Schedule, DAL.Entities.Schedule>()
            .ForPath(dest => dest.PlayerUpgradeSchedule.EntityState, opts => opts.MapFrom(src => src.EntityState))
            .ForMember(dest => dest.PlayerUpgradeSchedule, opts => opts.MapFrom(src => src));

        // Builds the upgrade child entity; the model Id becomes ScheduleId and PlayerId is copied.
        // The reverse PlayerUpgradeSchedule map above reaches this map through MapFrom(src =>
        // src).
        CreateMap<PlayerUpgradeSchedule, DAL.Entities.PlayerUpgradeSchedule>()
            .PreserveReferences()
            .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
            .ForMember(dest => dest.ScheduleId, opts => opts.MapFrom(src => src.Id))
            .ForMember(dest => dest.PlayerId, opts => opts.MapFrom(src => src.PlayerId))
            .ForMember(dest => dest.Player, opts => opts.Ignore())
            .ForMember(dest => dest.Schedule, opts => opts.Ignore())
            .ForMember(dest => dest.Schedule, opts => opts.MapFrom(src => src));

        // Entry
        CreateMap<DAL.Entities.ScheduleEntry, EvtaVel.Data.Schedule.ScheduleEntry>()
            .PreserveReferences()
            .ForMember(dest => dest.Status, opts => opts.MapFrom(src => src.ScheduleEntriesOccurenceStatuses))
            .ForMember(dest => dest.OriginalScheduleEntryId,
                opts => opts.MapFrom(src => src.OriginalScheduleEntryId ?? 0))
            .ForPath(dest => dest.RecurrenceException, opts => opts.MapFrom(src => src.RecurrenceException))
            .ForPath(dest => dest.StartDate, opts => opts.Ignore())
            .ForPath(dest => dest.EndDate, opts => opts.Ignore())
            .ForPath(dest => dest.Remark, opts => opts.Ignore())
            .ForPath(dest => dest.Start, opts => opts.MapFrom(src => src.StartDate))
            .ForPath(dest => dest.End, opts => opts.MapFrom(src => src.EndDate))
            .ForMember(dest => dest.Schedule, opts => opts.Ignore())
            .ReverseMap()
            .PreserveReferences()
            .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
            .IncludeBase<IBaseEntityWithDates, INorleTroEntityWithDates>()
            .ForMember(dest => dest.Schedule, opts => opts.Ignore())
            .ForMember(dest => dest.ScheduleEntriesOccurenceStatuses, opts => opts.MapFrom(src => src.Status))
            .ForMember(dest => dest.OriginalScheduleEntryId, opts => opts.MapFrom(src =>
                src.OriginalScheduleEntryId > 0 ? src.OriginalScheduleEntryId : (long?) null))
            .ForPath(dest => dest.RecurrenceException, opts => opts.MapFrom(src => src.RecurrenceException));

        // Inherits the base entry rules: OriginalScheduleEntryId turns null into 0 and 0 back into
        // null, and Start and End come from StartDate and EndDate. ResourceId is read from the
        // one-to-one DirectoryScheduleEntry child, so that child must be loaded. Subjects and
        // Categories pass through the subject and category maps below. In reverse, the whole model
        // is mapped into the DirectoryScheduleEntry child, and that child's state is copied from
        // the entry's state.
        CreateMap<DAL.Entities.ScheduleEntry, DirectoryScheduleEntry>()
            .PreserveReferences()
            .IncludeBase<DAL.Entities.ScheduleEntry, EvtaVel.Data.Schedule.ScheduleEntry>()
            .ForMember(dest => dest.Id, opts => opts.MapFrom(src => src.Id))
            .ForMember(dest => dest.Schedule, opts => opts.Ignore())
            .ForMember(dest => dest.ResourceId, opts => opts.MapFrom(src => src.DirectoryScheduleEntry.ResourceId))
            .ForMember(dest => dest.Resource, opts => opts.Ignore())
            .ForMember(dest => dest.ResourceLastUpdate, opts => opts.Ignore())
            .ForPath(dest => dest.Subjects, opts => opts.MapFrom(src => src.Subjects))
            .ForPath(dest => dest.Categories, opts => opts.MapFrom(src => src.Categories))
            .ReverseMap()
            .PreserveReferences()
            .IncludeBase<EvtaVel.Data.Schedule.ScheduleEntry, DAL.Entities.ScheduleEntry>()
            .ForMember(dest => dest.Schedule, opts => opts.Ignore())
            .ForPath(dest => dest.DirectoryScheduleEntry.EntityState, opts => opts.MapFrom(src => src.EntityState))
            .ForMember(dest => dest.DirectoryScheduleEntry, opts => opts.MapFrom(src => src))
            .ForPath(dest => dest.Subjects, opts => opts.MapFrom(src => src.Subjects))
            .ForPath(dest => dest.Categories, opts => opts.MapFrom(src => src.Categories))
            .AfterMap((src, dest, context) =>
            {
                // Runs after the subject maps, so no subject leaves this map in the Unknown state;
                // any still Unknown is marked Modified. Only Subjects is walked here, while
                // categories depend on the rule in their own map.
                foreach (var subject in dest.Subjects.Where(s => s.EntityState == EntityState.Unknown))
                {
                    subject.EntityState = EntityState.Modified;
                }
            });

        // Fills the DirectoryScheduleEntry child from the model, including the Resource
        // navigation. It ignores the ScheduleEntry back-reference, because the reverse entry map
        // above supplies the parent by passing the model in as the source.
        CreateMap<EvtaVel.Data.Schedule.DirectoryScheduleEntry, DAL.Entities.DirectoryScheduleEntry>()
            .PreserveReferences()
            .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
            .ForPath(dest => dest.Id, opts => opts.MapFrom(src => src.Id))
            .ForPath(dest => dest.ResourceId, opts => opts.MapFrom(src => src.ResourceId))
            .ForPath(dest => dest.Resource, opts => opts.MapFrom(src => src.Resource))
            .ForPath(dest => dest.ScheduleEntry, opts => opts.Ignore());

        // Map Schedule Entry Subject
        CreateMap<DAL.Entities.DirectoryScheduleEntrySubject, DirectoryScheduleEntrySubject>()
            .PreserveReferences()
            .ForMember(dest => dest.DirectoryEntry, opts => opts.Ignore())
            .ForMember(dest => dest.DirectoryEntryId, opts => opts.MapFrom(src => src.DirectoryEntryId))
            .ForMember(dest => dest.ScheduleEntry, opts => opts.Ignore())
            .ForMember(dest => dest.ScheduleEntryId, opts => opts.MapFrom(src => src.ScheduleEntryId))
            .ReverseMap()
            .PreserveReferences()
            .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
            .ForMember(dest => dest.EntityState,
                opts => opts.MapFrom(src => src.EntityState != EntityState.Unknown ? src.EntityState : EntityState.Modified))
            .ForMember(dest => dest.ScheduleEntry, opts => opts.Ignore())
            .ForMember(dest => dest.DirectoryEntryId, opts => opts.MapFrom(src => src.DirectoryEntryId))
            .ForMember(dest => dest.DirectoryEntry, opts => opts.MapFrom(src => src.DirectoryEntry))
            .ForMember(dest => dest.ScheduleEntryId, opts => opts.MapFrom(src => src.ScheduleEntryId));

        // Map Schedule Entry Category
        CreateMap<DAL.Entities.DirectoryScheduleEntryCategory, DirectoryScheduleEntryCategory>()
            .PreserveReferences()
            .ForMember(dest => dest.DirectoryEntry, opts => opts.Ignore())
            .ForMember(dest => dest.DirectoryEntryId, opts => opts.MapFrom(src => src.DirectoryEntryId))
            .ForMember(dest => dest.ScheduleEntry, opts => opts.Ignore())
            .ForMember(dest => dest.ScheduleEntryId, opts => opts.MapFrom(src => src.ScheduleEntryId))
            .ReverseMap()
            .PreserveReferences()
            .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
            .ForMember(dest => dest.EntityState,
                opts => opts.MapFrom(src => src.EntityState != EntityState.Unknown ? src.EntityState : EntityState.Modified))
            .ForMember(dest => dest.ScheduleEntry, opts => opts.Ignore())
            .ForMember(dest => dest.DirectoryEntryId, opts => opts.MapFrom(src => src.DirectoryEntryId))
            .ForMember(dest => dest.DirectoryEntry, opts => opts.MapFrom(src => src.DirectoryEntry))
            .ForMember(dest => dest.ScheduleEntryId, opts => opts.MapFrom(src => src.ScheduleEntryId));

        // The entity stores the occurrence status as a byte, and the model stores it as
        // ScheduleOccurrenceStatusType. Casting in both directions keeps the same numeric value.
        // The ScheduleEntry back-reference is ignored on the entity side, so the parent entry is
        // not mapped again from each status.
        CreateMap<DAL.Entities.ScheduleEntriesOccurrencesStatus, EvtaVel.Data.Schedule.ScheduleEntriesOccurrencesStatus>()
            .PreserveReferences()
            .ForMember(dest => dest.Status, opts => opts.MapFrom(src => (ScheduleOccurrenceStatusType) src.Status))
            .ReverseMap()
            .PreserveReferences()
            .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
            .ForMember(dest => dest.Status, opts => opts.MapFrom(src => (byte) src.Status))
            .ForMember(dest => dest.ScheduleEntry, opts => opts.Ignore());
    }
}
