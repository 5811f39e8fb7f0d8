/*
 * Wraps a directory and an optional schedule as a serializable data source that exposes each
 * element kind as its own filtered list. The constructor stores the settings and stamps LastUpdate
 * from GetLastDataUpdate. Typed properties such as Buildings or Rooms each call GetEntries, which
 * narrows the directory's entries by type, by optional category filters and, when asked, by
 * presence in the filtered schedule. ScheduleEntries filters the schedule once and keeps the
 * result, so later reads reuse it. UniqueIdentifier and DataIdentifier turn the settings and the
 * entry timestamps into strings.
 */
using Calvora.Common.Fonts;
using Calvora.EvtaVel.Data.Schedule;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Data.Directory
{
    public class DirectoryData : BaseDatasourceData
    {
        #region Properties

        private Directory? Directory;
        private DirectorySchedule? Schedule;
        private ScheduleLengthType ScheduleLengthType;
        private int ScheduleNumberOfDays;
        private bool FilterBySchedule;
        /// <summary>
        /// Filled on the first read of ScheduleEntries and never cleared, so schedule changes made
        /// after that read are not reflected.
        /// </summary>
        private List<DirectoryScheduleEntry>? _ScheduleEntries;
        private List<long>? CategoryFilters; 

        [DataMember]
        public DirectoryLocation? Location { get; set; }

        /// <summary>
        /// Pairs one typed directory entry with the schedule entries whose ResourceId equals its
        /// Id; that sequence is the deferred query built by GetScheduleEntriesForDirectoryEntry.
        /// </summary>
        public class DirectoryEntry<EntryType> where EntryType : DirectoryEntry
        {
            public DirectoryEntry(EntryType entry, IEnumerable<ScheduleEntry> scheduleEntries)
            {
                Entry = entry;
                ScheduleEntries = scheduleEntries;
            }
            public EntryType Entry { get; set; }
            public IEnumerable<ScheduleEntry> ScheduleEntries { get; set; }
        }

        /// <summary>
        /// Reports the directory and each of its entries, with file checking only for the entries,
        /// then the schedule and each of its entries; either half is skipped when its source is
        /// null.
        /// </summary>
        public override IDictionary<string, ICollection<object>> GetEntitiesInUse()
        {
            Dictionary<string, ICollection<object>> list = new Dictionary<string, ICollection<object>>();
            if (Directory != null)
            {
                AddEntityUsage(list, Directory);
                Directory.Entries.ForEach(e => AddEntityUsage(list, e, checkFiles: true));
            }
            if (Schedule != null)
            {
                AddEntityUsage(list, Schedule);
                Schedule.Entries.ForEach(e => AddEntityUsage(list, e));
            }
            return list;
        }
        #endregion

        #region Consructors

        public DirectoryData(Directory? directory,
                             DirectorySchedule? schedule = null,
                             ScheduleLengthType scheduleLengthType = ScheduleLengthType.CURRENT_DAY,
                             int scheduleNumberOfDays = 1,
                             bool filterBySchedule = false,
                             DirectoryLocation? location = null,
                             List<long>? categoryFilters = null)
        {
            Directory = directory;
            // With no directory the key falls back to 0.
            DirectoryId = directory != null ? directory.Id : 0;
            Schedule = schedule;
            ScheduleLengthType = scheduleLengthType;
            ScheduleNumberOfDays = scheduleNumberOfDays;
            Location = location;
            // Computed once here, so edits made to the directory or schedule afterwards leave
            // LastUpdate unchanged.
            LastUpdate = GetLastDataUpdate(directory, schedule);
            FilterBySchedule = filterBySchedule;
            CategoryFilters = categoryFilters;
        }
        #endregion
        #region Accesors

        [Key]
        public long DirectoryId { get; set; }

        #endregion
        #region Methods

        /// <summary>
        /// Returns the latest LastUpdate among the directory, its entries, the schedule, its
        /// entries and their statuses, or DateTimeOffset.MinValue when both arguments are null.
        /// Example: a directory at 10:00, one entry at 12:00 and a status at 11:00 give 12:00.
        /// </summary>
        public static DateTimeOffset GetLastDataUpdate(Directory? directory, Schedule.Schedule? schedule = null)
        {
            DateTimeOffset result = DateTimeOffset.MinValue;
            if (directory != null)
            {
                if (directory.LastUpdate > result) result = directory.LastUpdate;
                foreach (var e in directory.Entries)
                {
                    if (e.LastUpdate > result) result = e.LastUpdate;
                }
            }
            if (schedule != null)
            {
                if (schedule.LastUpdate > result) result = schedule.LastUpdate;
                foreach (var e in schedule.Entries)
                {
                    if (e.LastUpdate > result) result = e.LastUpdate;
                    foreach (var s in e.Status)
                    {
                        if (s.LastUpdate > result) result = s.LastUpdate;
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// Matches on ResourceId only; subject links are not considered here.
        /// </summary>
        private IEnumerable<ScheduleEntry> GetScheduleEntriesForDirectoryEntry(DirectoryEntry directoryEntry)
            => ScheduleEntries.Where(e => e?.ResourceId == directoryEntry.Id);

        private IEnumerable<DirectoryEntry<EntryType>> GetEntries<EntryType>(DirectoryElementType directoryElementType) where EntryType : DirectoryEntry
        {

            // Category filtering needs a non-empty filter list and never applies to the Category
            // list itself. An entry passes when any of its categories has a DirectoryCategoryId in
            // the list: with filters [5, 9], an entry in categories 3 and 9 is kept, and an entry
            // with no categories is dropped.
            var filterByCategory = CategoryFilters != null && CategoryFilters.Count > 0
                && directoryElementType != DirectoryElementType.Category;

            // Yields null when no directory is set. The query is deferred, so each read of a typed
            // property builds it and evaluates it again.
            var entries = Directory?.Entries.Where(e => e.Type == directoryElementType
                                                        && (!filterByCategory
                                                         || e.Categories.Where(c => CategoryFilters!.Contains(c.DirectoryCategoryId)).Count() > 0))
                                            .Select(e => new DirectoryEntry<EntryType>((EntryType)e, GetScheduleEntriesForDirectoryEntry(e)));

            if (FilterBySchedule && Schedule != null)
            {
                // Schedule filtering applies only to element types that the schedule lists as
                // subject or resource types; other types pass through unfiltered. A kept entry
                // must appear in some filtered schedule entry, either as a subject or as its
                // resource.
                if (Schedule.SubjectTypes.Contains(directoryElementType) || Schedule.ResourceTypes.Contains(directoryElementType))
                {
                    entries = entries?.Where(e => ScheduleEntries.Any(se => (se.Subjects.Any(sub => sub.DirectoryEntryId == e.Entry.Id)
                                                                           || se?.ResourceId == e.Entry.Id)));
                }
            }
            return entries;

        }

        [DataMember]
        public IEnumerable<DirectoryEntry<DirectoryBuilding>> Buildings => GetEntries<DirectoryBuilding>(DirectoryElementType.Building);

        [DataMember]
        public IEnumerable<DirectoryEntry<DirectoryCategory>> Categories => GetEntries<DirectoryCategory>(DirectoryElementType.Category);

        [DataMember]
        public IEnumerable<DirectoryEntry<DirectoryLocation>> Locations => GetEntries<DirectoryLocation>(DirectoryElementType.Location);

        [DataMember]
        public IEnumerable<DirectoryEntry<DirectoryMap>> Maps => GetEntries<DirectoryMap>(DirectoryElementType.Map);

        [DataMember]
        public IEnumerable<DirectoryEntry<DirectoryOffer>> Offers => GetEntries<DirectoryOffer>(DirectoryElementType.Offer);

        [DataMember]
        public IEnumerable<DirectoryEntry<DirectoryPartner>> Partners => GetEntries<DirectoryPartner>(DirectoryElementType.Partner);

        [DataMember]
        public IEnumerable<DirectoryEntry<DirectoryRoom>> Rooms => GetEntries<DirectoryRoom>(DirectoryElementType.Room);

        [DataMember]
        public IEnumerable<DirectoryEntry<DirectoryTenant>> Tenants => GetEntries<DirectoryTenant>(DirectoryElementType.Tenant);

        [DataMember]
        public IEnumerable<DirectoryEntry<DirectoryDock>> Docks => GetEntries<DirectoryDock>(DirectoryElementType.Dock);

        [DataMember]
        public IEnumerable<DirectoryEntry<DirectoryStatus>> Status => GetEntries<DirectoryStatus>(DirectoryElementType.Status);
        public IEnumerable<DirectoryScheduleEntry> ScheduleEntries
        {
            get
            {
                // Without a schedule, a new empty list is returned on each read and nothing is
                // cached.
                if (Schedule == null) return new List<DirectoryScheduleEntry>();
                if (_ScheduleEntries == null)
                {
                    // The Cast throws InvalidCastException if the filter returns an entry that is
                    // not a DirectoryScheduleEntry.
                    _ScheduleEntries = global::Calvora.EvtaVel.Data.Schedule.Schedule.FilterEntries(Schedule.Entries, ScheduleLengthType, Schedule.Timezone, ScheduleNumberOfDays)
                                               .Cast<DirectoryScheduleEntry>()
                                               .ToList();
                }
                return _ScheduleEntries;
            }
        }

        /// <summary>
        /// Folds every setting that shapes the output into one key. Example: directory 7, no
        /// location, schedule 3, four days, schedule filtering off and filters [5, 9] give
        /// "Directory_7_0_3_&lt;length type&gt;_4_False_True_5_9". A null filter list gives
        /// "False_" and an empty one gives "True_", though GetEntries treats both as no filter.
        /// </summary>
        public override string UniqueIdentifier => $"Directory_{DirectoryId}_{Location?.Id ?? 0}_{Schedule?.Id ?? 0}_{(int)ScheduleLengthType}_{ScheduleNumberOfDays}_{FilterBySchedule}_{CategoryFilters != null}_{(CategoryFilters != null ? string.Join("_", CategoryFilters) : "")}";

        /// <summary>
        /// Joins the UTC ticks of each directory entry's LastUpdate in Id order, then "_", then the
        /// same for the filtered schedule entries. The directory's and schedule's own timestamps
        /// and the statuses are not included. With no directory, the part before "_" is empty.
        /// </summary>
        public override string DataIdentifier => string.Join(",", Directory?.Entries.OrderBy(e => e.Id).Select(e => e.LastUpdate.UtcTicks) ?? Enumerable.Empty<long>()) + "_" +
                                                 string.Join(",", ScheduleEntries.OrderBy(e => e.Id).Select(e => e.LastUpdate.UtcTicks));

        /// <summary>
        /// Floor number where the location is located
        /// </summary>
        public int LocationFloorLevel
        {
            get
            {
                // Returns 0 when there is no location or no map, and also when no map holds a path
                // point whose id equals the location's MapPointId. A result of 0 therefore cannot
                // be told apart from a map whose FloorNumber is 0.
                if (Location == null || Maps == null || Maps.Count() == 0) return 0;
                // If several maps contain the point, the first one wins.
                var m = Maps.Where(m => m.Entry.PathPoints.Where(p => p.id == Location.MapPointId).Count() > 0).FirstOrDefault();
                if (m == null) return 0;
                return m.Entry.FloorNumber;
            }
        }

        #endregion
    }
}
