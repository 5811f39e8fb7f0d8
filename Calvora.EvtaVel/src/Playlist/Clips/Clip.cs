/*
 * Defines the base playlist clip entity and the static lookups that map clip type enums to clip
 * subclasses, data-provider attributes and display colours, all found by reflection.
 * GetAllClipTypes scans loaded assemblies once and caches the result; the other static lookups and
 * the serializer's known-type list build on that list. GetCalendarEvents turns the clip's validity
 * date ranges and recurrence schedules into iCal CalendarEvent objects: overlapping ranges are
 * merged first, then each range yields one event per schedule, or a single event when there are
 * none. GetEntitiesInUse reports the ids of related entities, keyed by full type name. The
 * remaining members are serialized properties, constructors and derived read-only state such as
 * IsActive.
 */
using Ical.Net;
using Ical.Net.CalendarComponents;
using Ical.Net.DataTypes;
using Calvora.Common;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Files;
using Calvora.EvtaVel.Playlist.Clips.Datasources;
using Calvora.EvtaVel.Playlist.Transitions;
using Calvora.EvtaVel.Template;
using Newtonsoft.Json;
using NJsonSchema.NewtonsoftJson.Converters;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Playlist.Clips
{
    /// <summary>
    /// The JSON converter writes and reads a "discriminator" property to pick the concrete
    /// subclass, and KnownType names the static method the data-contract serializer calls, so the
    /// list of allowed subtypes comes from the reflection scan below.
    /// </summary>
    [JsonConverter(typeof(JsonInheritanceConverter), "discriminator")]
    [KnownType("GetAllClipTypes")]
    [Calvora.Common.CopyRestrictions(CopyRestriction.NoRestriction)]
    public class Clip : BaseEntity, IBaseEntityWithDates, IClip, IEntityWithFonts, IEntityWithActivation
    {
        #region statics
        /// <summary>
        /// Filled lazily on the first call to GetAllClipTypes and reused afterwards, so assemblies
        /// loaded after that first call are never scanned.
        /// </summary>
        private static List<Type> _ClipsTypes;
        /// <summary>
        /// Returns every type assignable to Clip, including abstract ones and Clip itself, from the
        /// loaded assemblies that pass the name filter.
        /// </summary>
        public static IEnumerable<Type> GetAllClipTypes()
        {
            if(_ClipsTypes == null)
            {
                var clipsTypes = new List<Type>();
                // Only assemblies whose full name contains "Calvora" are searched, compared
                // case-sensitively. Clip itself and abstract subclasses also match.
                foreach (Type type in AppDomain.CurrentDomain.GetAssemblies().Where(a => a.FullName.IndexOf("Calvora") != -1).SelectMany(a => a.DefinedTypes))
                {
                    if (typeof(Clip).IsAssignableFrom(type))
                    { 
                        clipsTypes.Add(type);
                    }
                }
                // Assigned only after the whole scan, so a partly built list is never stored in
                // the cache field.
                _ClipsTypes = clipsTypes;
            }
            return _ClipsTypes;
        }

        /// <summary>
        /// Returns the first scanned type that declares its own ClipTypeAttribute with the
        /// requested value, or null if none does. Inherited attributes are ignored, and when two
        /// types share a value the assembly and type enumeration order decides which one wins.
        /// </summary>
        public static Type GetClipType(PlaylistClipType clipType)
        {
            return GetAllClipTypes().FirstOrDefault(c =>
                (c.GetCustomAttributes(typeof(ClipTypeAttribute), false).FirstOrDefault() as ClipTypeAttribute) is ClipTypeAttribute cl && cl.ClipType == clipType
            );
        }

        /// <summary>
        /// Reads only an attribute declared directly on the type (inherit is false), so a subclass
        /// without its own ClipTypeAttribute yields null even if its base class has one.
        /// </summary>
        public static PlaylistClipType? GetClipTypeFromType(Type type)
        {
            return (type.GetCustomAttributes(typeof(ClipTypeAttribute), false).FirstOrDefault() as ClipTypeAttribute)?.ClipType;
        }

        /// <summary>
        /// Walks every clip type whose own ClipTypeAttribute matches clipType and checks each
        /// DataProviderInterfaceAttribute on it, returning the first one whose ClipSubType also
        /// matches. Returns null when no type or attribute matches.
        /// </summary>
        public static DataProviderInterfaceAttribute GetDataProviderInterfaceAttributeForClipType(PlaylistClipType clipType, PlaylistClipSubType clipSubType)
        {
            foreach (Type type in GetAllClipTypes())
            {
                PlaylistClipType? clipTypeOfType = GetClipTypeFromType(type);
                if (clipTypeOfType == clipType)
                {
                    foreach (object pAttr in type.GetCustomAttributes(typeof(DataProviderInterfaceAttribute), false))
                    {
                        DataProviderInterfaceAttribute clAttr = pAttr as DataProviderInterfaceAttribute;
                        if (clAttr.ClipSubType == clipSubType) return clAttr;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Missing attribute and an attribute with Required false both give false, so callers
        /// cannot tell these two cases apart.
        /// </summary>
        public static bool GetClipTypeRequiresDataProvider(PlaylistClipType clipType, PlaylistClipSubType clipSubType)
        {
            return GetDataProviderInterfaceAttributeForClipType(clipType, clipSubType)?.Required ?? false;
        }

        /// <summary>
        /// Used as the event end for validity ranges that have no EndDate, standing in for an
        /// open-ended range.
        /// </summary>
        private static readonly DateTime MAX_DATE = new DateTime(2099, 12, 31, 0, 0, 0);

        #endregion
        #region Méthodes
        /// <summary>
        /// The base clip has no data and returns an already completed task holding null; subclasses
        /// with data override this.
        /// </summary>
        public virtual Task<IDatasourceData> GetDataAsync(IFilenameProvider filenameProvider)
        {
            return Task.FromResult<IDatasourceData>(null);
        }

        /// <summary>
        /// Builds the calendar in two passes: merge the validity ranges, then create events per
        /// merged range and per schedule. Events are returned in creation order, and split-off
        /// one-off copies are appended right after the event they came from.
        /// </summary>
        public List<CalendarEvent> GetCalendarEvents()
        {
            // Expresses a "nth weekday of the period" rule in iCal terms: BYDAY lists the
            // candidate days and BYSETPOS picks one position in that set. For example, second with
            // Weekday gives BYDAY Monday–Friday plus Second's numeric value, so it selects the
            // second working day of the period.
            void ApplyWeekDay(RecurrencePattern pattern, RecurrenceDetailsList details, RecurrenceDaysList days)
            {
                // Starting value kept when details matches none of the cases below; it is still
                // cast to int and added to BySetPosition.
                FrequencyOccurrence occurrence = (FrequencyOccurrence)int.MinValue;
                switch (details)
                {
                    case RecurrenceDetailsList.first:
                        occurrence = FrequencyOccurrence.First;
                        break;
                    case RecurrenceDetailsList.second:
                        occurrence = FrequencyOccurrence.Second;
                        break;
                    case RecurrenceDetailsList.third:
                        occurrence = FrequencyOccurrence.Third;
                        break;
                    case RecurrenceDetailsList.fourth:
                        occurrence = FrequencyOccurrence.Fourth;
                        break;
                    case RecurrenceDetailsList.last:
                        occurrence = FrequencyOccurrence.Last;
                        break;
                }
                // Day expands to all seven days, Weekday to Monday–Friday and Weekendday to
                // Saturday and Sunday, so the set position counts within that group. An unmatched
                // value leaves the list empty.
                List<DayOfWeek> weekDays = new List<DayOfWeek>();
                switch (days)
                {
                    case RecurrenceDaysList.Sunday:
                        weekDays.Add(DayOfWeek.Sunday);
                        break;
                    case RecurrenceDaysList.Monday:
                        weekDays.Add(DayOfWeek.Monday);
                        break;
                    case RecurrenceDaysList.Tuesday:
                        weekDays.Add(DayOfWeek.Tuesday);
                        break;
                    case RecurrenceDaysList.Wednesday:
                        weekDays.Add(DayOfWeek.Wednesday);
                        break;
                    case RecurrenceDaysList.Thursday:
                        weekDays.Add(DayOfWeek.Thursday);
                        break;
                    case RecurrenceDaysList.Friday:
                        weekDays.Add(DayOfWeek.Friday);
                        break;
                    case RecurrenceDaysList.Saturday:
                        weekDays.Add(DayOfWeek.Saturday);
                        break;
                    case RecurrenceDaysList.Day:
                        weekDays.Add(DayOfWeek.Sunday);
                        weekDays.Add(DayOfWeek.Monday);
                        weekDays.Add(DayOfWeek.Tuesday);
                        weekDays.Add(DayOfWeek.Wednesday);
                        weekDays.Add(DayOfWeek.Thursday);
                        weekDays.Add(DayOfWeek.Friday);
                        weekDays.Add(DayOfWeek.Saturday);
                        break;
                    case RecurrenceDaysList.Weekday:
                        weekDays.Add(DayOfWeek.Monday);
                        weekDays.Add(DayOfWeek.Tuesday);
                        weekDays.Add(DayOfWeek.Wednesday);
                        weekDays.Add(DayOfWeek.Thursday);
                        weekDays.Add(DayOfWeek.Friday);
                        break;
                    case RecurrenceDaysList.Weekendday:
                        weekDays.Add(DayOfWeek.Sunday);
                        weekDays.Add(DayOfWeek.Saturday);
                        break;
                }
                // Appends to whatever ByDay already holds on the pattern rather than replacing it.
                pattern.ByDay.AddRange(weekDays.Select(dayOfWeek => new WeekDay(dayOfWeek)));
                pattern.BySetPosition.Add((int)occurrence);
            }

            // Whether an occurrence of the event starts on the given day.
            bool OccursOn(CalendarEvent e, DateTime day) => e.GetOccurrences(new CalDateTime(day.Date)).TakeWhileBefore(new CalDateTime(day.Date.AddDays(1))).Any();

            List<CalendarEvent> events = new List<CalendarEvent>();

            // Merges overlapping or touching ranges in one pass, where a null EndDate counts as
            // unbounded. For example, with 1–10 then 5–20: the second range starts inside the
            // first (5 ≥ 1 and 10 ≥ 5), so the stored range widens to 1–20. Each range is compared
            // only with the ranges already stored, and it widens the first one it overlaps.
            List<ClipDates> dates = new List<ClipDates>();
            foreach (ClipDates date in ValidityDates)
            {
                // The first condition catches a range that starts earlier and reaches into b; the
                // second catches one that starts inside b. Because of the >= comparisons, ranges
                // that share an exact boundary instant are merged too.
                ClipDates before = dates.FirstOrDefault(b =>
                    (date.StartDate < b.StartDate && (date.EndDate ?? DateTime.MaxValue) >= b.StartDate) ||
                    (date.StartDate >= b.StartDate && (b.EndDate ?? DateTime.MaxValue) >= date.StartDate)
                );
                if(before != null)
                {
                    if (before.StartDate > date.StartDate)
                    {
                        before.StartDate = date.StartDate;
                    }
                    if (( before.EndDate ?? DateTime.MaxValue ) < ( date.EndDate ?? DateTime.MaxValue ))
                    {
                        // Copies date.EndDate, which may be null, so merging with an open-ended
                        // range makes the stored range open-ended.
                        before.EndDate = date.EndDate;
                    }
                }
                else
                {
                    // Stores a new object so that widening a merged range later never changes the
                    // clip's own ValidityDates entries.
                    dates.Add(new ClipDates
                    {
                        ClipId = date.ClipId,
                        StartDate = date.StartDate,
                        EndDate = date.EndDate
                    });
                }
            }

            foreach (ClipDates date in dates)
            {
                // With no schedules, each range becomes one non-recurring event spanning the whole
                // range, ending at MAX_DATE when the range is open.
                if (ClipSchedules.Count == 0)
                {
                    CalendarEvent evt = new CalendarEvent
                    {
                        DtStart = new CalDateTime(date.StartDate),
                        DtEnd = new CalDateTime(date.EndDate ?? MAX_DATE),
                        Summary = ClipTitle
                    };
                    events.Add(evt);
                }
                else
                {
                    foreach (RecurrenceSettings recurrence in ClipSchedules)
                    {
                        CalendarEvent evt = new CalendarEvent
                        {
                            DtStart = new CalDateTime(date.StartDate),
                            DtEnd = new CalDateTime(date.EndDate ?? MAX_DATE),
                            Summary = ClipTitle
                        };
                        // The event is added before its recurrence is configured, and later
                        // changes to the same object still show in the list. A null schedule, an
                        // AllTime schedule or a skipped Custom one therefore leaves a plain
                        // whole-range event.
                        events.Add(evt);
                        if (recurrence != null)
                        {
                            if (recurrence.ScheduleType != RecurrenceType.AllTime)
                            {
                                // A Custom schedule with both times at zero means no time window,
                                // so it keeps the whole-range event from the add above.
                                if (recurrence.ScheduleType == RecurrenceType.Custom && recurrence.StartTime.Ticks == 0 && recurrence.EndTime.Ticks == 0)
                                {
                                    continue;
                                }
                                RecurrencePattern pattern = null;
                                switch (recurrence.ScheduleType)
                                {
                                    case RecurrenceType.Custom:
                                        // Custom repeats every day, and only its time window
                                        // limits it.
                                        pattern = new RecurrencePattern(FrequencyType.Daily);
                                        break;
                                    case RecurrenceType.Daily:
                                        pattern = new RecurrencePattern(FrequencyType.Daily);
                                        if (recurrence.DailyPlayEveryWeekDay)
                                        {
                                            pattern.ByDay = new List<WeekDay> {
                                            new WeekDay(DayOfWeek.Monday),
                                            new WeekDay(DayOfWeek.Tuesday),
                                            new WeekDay(DayOfWeek.Wednesday),
                                            new WeekDay(DayOfWeek.Thursday),
                                            new WeekDay(DayOfWeek.Friday)
                                        };
                                        }
                                        else
                                        {
                                            // Ignored when every weekday is chosen, because the
                                            // ByDay list then drives the daily rule instead.
                                            pattern.Interval = recurrence.DailyEveryXDays;
                                        }
                                        break;
                                    case RecurrenceType.Weekly:
                                        // Interval sets how many weeks pass between matches. If no
                                        // day flag is set, ByDay stays empty, and under RFC 5545 a
                                        // weekly rule then repeats on DtStart's weekday.
                                        pattern = new RecurrencePattern(FrequencyType.Weekly)
                                        {
                                            Interval = recurrence.WeeklyRecurEveryXWeeks
                                        };
                                        if (recurrence.WeeklyPlayOnSunday)
                                        {
                                            pattern.ByDay.Add(new WeekDay(DayOfWeek.Sunday));
                                        }
                                        if (recurrence.WeeklyPlayOnMonday)
                                        {
                                            pattern.ByDay.Add(new WeekDay(DayOfWeek.Monday));
                                        }
                                        if (recurrence.WeeklyPlayOnTuesday)
                                        {
                                            pattern.ByDay.Add(new WeekDay(DayOfWeek.Tuesday));
                                        }
                                        if (recurrence.WeeklyPlayOnWednesday)
                                        {
                                            pattern.ByDay.Add(new WeekDay(DayOfWeek.Wednesday));
                                        }
                                        if (recurrence.WeeklyPlayOnThursday)
                                        {
                                            pattern.ByDay.Add(new WeekDay(DayOfWeek.Thursday));
                                        }
                                        if (recurrence.WeeklyPlayOnFriday)
                                        {
                                            pattern.ByDay.Add(new WeekDay(DayOfWeek.Friday));
                                        }
                                        if (recurrence.WeeklyPlayOnSaturday)
                                        {
                                            pattern.ByDay.Add(new WeekDay(DayOfWeek.Saturday));
                                        }
                                        break;
                                    case RecurrenceType.Monthly:
                                        pattern = new RecurrencePattern(FrequencyType.Monthly);
                                        if (recurrence.MonthlyOption == MonthlyRecurrenceOption.EachDayOfMonth)
                                        {
                                            pattern.Interval = recurrence.MonthlyDayEveryXMonth;
                                            // Pins the rule to one day number of the month,
                                            // repeating every Interval months.
                                            pattern.ByMonthDay.Add(recurrence.MonthlyDayXDay);
                                        }
                                        else
                                        {
                                            pattern.Interval = recurrence.MonthlyWeekDayEveryXMonth;
                                            ApplyWeekDay(pattern, recurrence.MonthlyWeekDayDetail, recurrence.MonthlyWeekDayDay);
                                        }
                                        break;
                                    case RecurrenceType.Yearly:
                                        pattern = new RecurrencePattern(FrequencyType.Yearly) { Interval = recurrence.YearlyEveryXYears };
                                        if (recurrence.YearlyOption == YearlyRecurrenceOption.SpecificDayOfMonth)
                                        {
                                            pattern.ByMonthDay.Add(recurrence.YearlySpecificDay);
                                            // The enum's numeric value is shifted by one to fit
                                            // iCal's 1–12 month numbering, so value 0 becomes
                                            // BYMONTH 1.
                                            pattern.ByMonth.Add((int)recurrence.YearlyMonth + 1);
                                        }
                                        else
                                        {
                                            pattern.ByMonth.Add((int)recurrence.YearlyWeekDayMonth + 1);
                                            ApplyWeekDay(pattern, recurrence.YearlyWeekDayDetail, recurrence.YearlyWeekDayDay);
                                        }
                                        break;
                                }
                                // Keeps the calendar date of the range start but replaces the time
                                // with the schedule's start hour and minute, dropping the seconds.
                                evt.DtStart = new CalDateTime(evt.DtStart.Year, evt.DtStart.Month, evt.DtStart.Day, recurrence.StartTime.Hours, recurrence.StartTime.Minutes, 0);
                                // The end is placed on the start date, so a window whose end is
                                // not after its start is moved to the next day. For example,
                                // 22:00–02:00 gives a four-hour occurrence ending at 02:00 the
                                // next morning, and equal times give a 24-hour occurrence.
                                evt.DtEnd = new CalDateTime(evt.DtStart.Year, evt.DtStart.Month, evt.DtStart.Day, recurrence.EndTime.Hours, recurrence.EndTime.Minutes, 0);
                                if (evt.DtEnd.Value <= evt.DtStart.Value)
                                {
                                    evt.DtEnd = evt.DtEnd.AddDays(1);
                                }

                                if (date.EndDate.HasValue)
                                {
                                    // Bounds the recurrence at the range end; without an EndDate
                                    // the rule repeats with no limit.
                                    pattern.Until = new CalDateTime(date.EndDate.Value);
                                }
                                evt.RecurrenceRules.Add(pattern);
                                List<CalDateTime> exceptions = new List<CalDateTime>();
                                // DtStart carries the schedule's start time on the first day,
                                // which can fall before the range's actual start time. For
                                // example, with a range starting at 14:00 and a 09:00–17:00
                                // window, that first occurrence is excluded and replaced by a
                                // one-off copy from 14:00 to 17:00. OccursOn confirms the rule
                                // really produces an occurrence that day.
                                if (evt.DtStart.Value < date.StartDate && OccursOn(evt, date.StartDate))
                                {
                                    // Clearing the rules on the copy makes it a single occurrence
                                    // that keeps the original's end time.
                                    CalendarEvent copy = evt.Copy<CalendarEvent>();
                                    copy.RecurrenceRules.Clear();
                                    copy.DtStart = new CalDateTime(evt.DtStart.Year, evt.DtStart.Month, evt.DtStart.Day, date.StartDate.Hour, date.StartDate.Minute, 0);
                                    exceptions.Add(evt.DtStart);
                                    events.Add(copy);
                                }
                                // When the window's end time is later than the range end's time of
                                // day, and the rule yields an occurrence on the range's start day,
                                // the occurrence on the range's end date is replaced by a copy.
                                // That copy starts at the schedule's start time and is cut off at
                                // the range end's time.
                                if (date.EndDate.HasValue && evt.DtEnd.Value.TimeOfDay > date.EndDate.Value.TimeOfDay && OccursOn(evt, date.StartDate))
                                {
                                    CalendarEvent copy = evt.Copy<CalendarEvent>();
                                    copy.RecurrenceRules.Clear();
                                    copy.DtStart = new CalDateTime(date.EndDate.Value.Year, date.EndDate.Value.Month, date.EndDate.Value.Day, recurrence.StartTime.Hours, recurrence.StartTime.Minutes, 0);
                                    // Excludes the rule's own occurrence on the end date, which
                                    // the trimmed copy replaces.
                                    exceptions.Add(copy.DtStart);
                                    copy.DtEnd = new CalDateTime(date.EndDate.Value.Year, date.EndDate.Value.Month, date.EndDate.Value.Day, date.EndDate.Value.Hour, date.EndDate.Value.Minute, 0);
                                    events.Add(copy);
                                }
                                // Exceptions are applied only after both checks, so the OccursOn
                                // call in the second check still sees the first-day occurrence.
                                evt.ExceptionDates.AddRange(exceptions);
                            }

                        }
                    }
                }
            }

            return events;
        }

        /// <summary>
        /// Returns a map from full type name to the distinct ids this clip refers to. The &gt; 0
        /// tests on the nullable ids are false for null, so unset links are skipped.
        /// </summary>
        public virtual IDictionary<string, ICollection<object>> GetEntitiesInUse()
        {
            Dictionary<string, ICollection<object>> list = new Dictionary<string, ICollection<object>>();
            if (DataProviderId > 0)
            {
                AddEntityUsage(list, typeof(DataProviderConfiguration).FullName, DataProviderId);
            }
            if (TemplateId > 0)
            {
                AddEntityUsage(list, typeof(TemplateDefinition).FullName, TemplateId);
                // Template files and data sources are listed only when the Template navigation
                // property is loaded; otherwise only TemplateId is recorded.
                Template?.Files.ForEach(f => AddEntityUsage(list, typeof(Calvora.EvtaVel.Files.File).FullName, f.FileId));
                Template?.DataSources.ForEach(f => AddEntityUsage(list, typeof(TemplateDataSource).FullName, f.DataSourceId));
            }
            if (ClipDynamicFieldList != null)
            {
                // Only dynamic fields that point to a file contribute, each through its non-null
                // FileId.
                foreach (ClipDynamicField field in ClipDynamicFieldList.Where(f => f.FileId != null))
                {
                    AddEntityUsage(list, typeof(Calvora.EvtaVel.Files.File).FullName, field.FileId.Value);
                }
            }
            return list;
        }

        /// <summary>
        /// Records the entity under its runtime type and also under each type from
        /// ReflectionUtils.GetInheritanceTree that carries a KnownTypeAttribute. A lookup by that
        /// polymorphic base type's name therefore also finds the id.
        /// </summary>
        protected void AddEntityUsage(IDictionary<string, ICollection<object>> list, IBaseEntity entity)
        {
            Type type = entity.GetType();
            AddEntityUsage(list, type.FullName, entity.GetIdentifier());
            foreach (Type t in ReflectionUtils.GetInheritanceTree(type))
            {
                if (t.GetCustomAttributes(typeof(KnownTypeAttribute), false).Length > 0)
                {
                    AddEntityUsage(list, t.FullName, entity.GetIdentifier());
                }
            }

        }
        /// <summary>
        /// Creates the list for a type name on first use and skips identifiers already present. The
        /// check uses Equals on boxed values, so equal long ids match but a long and an int with
        /// the same number do not.
        /// </summary>
        public static void AddEntityUsage(IDictionary<string, ICollection<object>> list, string type, object identifier)
        {
            if (!list.ContainsKey(type))
            {
                list.Add(type, new List<object>());
            }
            if (!list[type].Contains(identifier))
            {
                list[type].Add(identifier);
            }
        }
        #endregion
        #region Propriétés
        /// <summary>
        /// Explicit interface implementation that reads and writes the inherited BaseEntity Id.
        /// </summary>
        long IClip.Id { get => base.Id; set => base.Id = value; }
		public PlaylistClipSubType ClipSubType { get; set; }

		[StringLength(200)]
		public string ClipTitle { get; set; }

		[IgnoreDataMember]
		public string DefaultTitleEn { get;  set; }

		[IgnoreDataMember]
		public string DefaultTitleFr { get; set; }

		[IgnoreDataMember]
		public string DefaultTitleDe { get; set; }

		[RelatedEntityList(RelationType.Component)]
		public List<ClipLanguage> Languages { get; set; } = new List<ClipLanguage>();

		public bool Active { get; set; } = true;

		/// <summary>
		/// Set only by the constructors or by subclasses; JSON restores it through the constructor
		/// marked JsonConstructor.
		/// </summary>
		public PlaylistClipType ClipType { get; protected set; }

		[CreationDate]
		public DateTimeOffset CreationDate { get; set; }

		[RelatedEntityList(RelationType.Component)]
		public List<ClipDynamicField> ClipDynamicFieldList { get; set; } = new List<ClipDynamicField>();

		/// <summary>
		/// Taken from the first schedule, and 0 when the clip has no schedules.
		/// </summary>
		[Obsolete]
		public long ClipScheduleId
        {
			get
            {
				return ClipSchedule?.Id ?? 0;
            }
        }

		[Obsolete]
		public RecurrenceSettings ClipSchedule
        {
			get
            {
				return ClipSchedules.FirstOrDefault();
            }
        }

		[RelatedEntityList(RelationType.Component)]
		public List<RecurrenceSettings> ClipSchedules { get; set; } = new List<RecurrenceSettings>();

		[Obsolete]
		public TimeSpan PlayEvery
        {
			get
            {
				// Zero when the clip has no schedule or the first schedule is null.
				return ClipSchedules.FirstOrDefault()?.PlayEvery ?? new TimeSpan(0);
            }
        }

        /// <summary>
        /// Any negative Priority marks the clip as a default clip.
        /// </summary>
        public bool IsDefaultClip => Priority < 0;

		public bool DoesNotEnd { get; set; }

		public bool ShuffleData { get; set; }

		[ModificationDate]
		public DateTimeOffset LastUpdate { get; set; }

		[Display(ResourceType = typeof(Calvora.EvtaVel.Resources), Name = "Order")]
		public int Order { get; set; }

		public bool PlayFullScreen { get; set; }

		public bool PlayLengthIsVariable { get; set; }

		[Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Calvora.Common.Resources))]
		public uint PlayLength { get; set; }

		[Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Calvora.Common.Resources))]
		public long PlaylistId { get; set; }

		[IgnoreDataMember]
		[RelatedEntity(RelationType.Parent, identifierPropertyName: nameof(PlaylistId))]
		public PlaylistDefinition Playlist { get; set; }

		[Obsolete]
		public DateTime StartDate
        {
			get
            {
				// DateTime.MinValue when the clip has no validity ranges.
				return ValidityDates.FirstOrDefault()?.StartDate ?? DateTime.MinValue;
            }
        }

		[Obsolete]
		public DateTime? EndDate
        {
			get
            {
				return ValidityDates.FirstOrDefault()?.EndDate;
            }
        }

		[RelatedEntityList(RelationType.Component)]
		public List<ClipDates> ValidityDates { get; set; } = new List<ClipDates>();

		public decimal TransitionDuration { get; set; }

		public TransitionType TransitionType { get; set; }

		public decimal LanguageTransitionDuration { get; set; }

		public TransitionType LanguageTransitionType { get; set; }

		[Obsolete]
		public List<ClipDatasource> Datasources { get; set; } = new List<ClipDatasource>();

		/// <summary>
		/// Indicate if the clip data should be retrieved for display
		/// </summary>
		public virtual bool UseData => false;

		/// <summary>
		/// Null in the base class, which makes DataUniqueIdentifiers an empty dictionary.
		/// </summary>
		protected virtual string UniqueIdentifier { get; }

		/// <summary>
		/// Holds at most one entry, keyed by the model name of the template's first data source, or
		/// "items" when no template or data source is loaded.
		/// </summary>
		[IgnoreDataMember]
		public virtual Dictionary<string, string> DataUniqueIdentifiers => string.IsNullOrEmpty(UniqueIdentifier)
				? new Dictionary<string, string>()
				: new Dictionary<string, string>() { { Template?.DataSources.FirstOrDefault()?.ModelDsName ?? "items", UniqueIdentifier } };

		/// <summary>
		/// Date du dernier changement des données
		/// </summary>
		public virtual DateTimeOffset? LastDataUpdate => null;

		[IgnoreDataMember]
		[RelatedEntity(RelationType.Parent, identifierPropertyName: nameof(TemplateId))]
		public TemplateDefinition Template { get; set; }

		public long? TemplateId { get; set; }

		public long? DataProviderId { get; set; }

		[IgnoreDataMember]
		[RelatedEntity(RelationType.Parent, identifierPropertyName: nameof(DataProviderId))]
		public DataProviderConfiguration DataProvider { get; set; }

        /// <summary>
        /// True as soon as the clip lists at least one font family.
        /// </summary>
        public bool ContainFonts => ClipFontFamilies.Count > 0;

        [RelatedEntityList(RelationType.Component)]
        public List<ClipFontFamily> ClipFontFamilies { get; set; } = new List<ClipFontFamily>();

        public int Priority { get; set; }

		/// <summary>
		/// Validation limits the value to 0–100, although the byte type itself allows up to 255.
		/// </summary>
		[Range(0, 100)]
		public byte Volume { get; set; }

		public bool DataPagingUsePagingAsPlaylength { get; set; }

		public int DataPagingPagePlaylength { get; set; }

		public int DataPagingAdditionalPlaylengthPerElement { get; set; }

		public bool IsReferenced { get; set; }

        public long ReferenceId { get; set; }

		public long ExceptionCount { get; set; }

		public DateTime? FirstAlertSentDateTime { get; set; }
        #endregion

        /// <summary>
        /// Reads only attributes declared on the runtime type and returns the interface of the
        /// first one found, whatever its ClipSubType; null when there is none.
        /// </summary>
        public Type GetDataProviderInterface()
        {
            return (GetType().GetCustomAttributes(typeof(DataProviderInterfaceAttribute), false).FirstOrDefault() as DataProviderInterfaceAttribute)?.InterfaceType;
        }
        #region Construction

        public Clip() // Nécessaire à la désérialisation
        {
        }

        public Clip(PlaylistClipType clipType)
        {
            this.ClipType = clipType;
			this.ClipSubType = PlaylistClipSubType.NoSubType;
        }
        /// <summary>
        /// Newtonsoft calls this constructor with the clipType and clipSubType values from the
        /// JSON, which is the only way the protected ClipType setter gets restored during
        /// deserialization.
        /// </summary>
        [JsonConstructor]
		public Clip(PlaylistClipType clipType, PlaylistClipSubType clipSubType = PlaylistClipSubType.NoSubType)
        {
            this.ClipType = clipType;
            this.ClipSubType = clipSubType;
        }

        #endregion

        /// <summary>
        /// Prefers the ColorAttribute on the subtype's enum member and falls back to the clip
        /// type's. It returns "" when neither has one.
        /// </summary>
        public static string GetColor(PlaylistClipType clipType, PlaylistClipSubType clipSubType = PlaylistClipSubType.NoSubType)
        {
            string GetEnumValueColor(string value, Type type)
            {               
                // Finds the enum field by its name and reads its ColorAttribute; anything other
                // than exactly one attribute yields "".
                object[] attrs = type.GetMember(value).FirstOrDefault(m => m.DeclaringType == type).GetCustomAttributes(typeof(ColorAttribute), false);
                if (attrs.Length == 1)
                {
                    return ((ColorAttribute)attrs[0]).Color;
                }
                return "";
            }

            string color = "";
            if (clipSubType != PlaylistClipSubType.NoSubType)
            {
                color = GetEnumValueColor(clipSubType.ToString(), typeof(PlaylistClipSubType));
            }
            if (string.IsNullOrEmpty(color))
            {
                color = GetEnumValueColor(clipType.ToString(), typeof(PlaylistClipType));
            }
            return color;
        }

        /// <summary>
        /// A clip is inactive when its Active flag is false or every validity range has ended more
        /// than seven days before now. A clip with no ranges, or one range ending three days ago,
        /// stays active.
        /// </summary>
        [IgnoreDataMember]
		public bool IsActive
        {
			get
            {
				DateTimeOffset limit = DateTimeOffset.UtcNow.AddDays(-7);
				if (!this.Active)
				{
					return false;
				}
				if (ValidityDates.Any() && ValidityDates.All(
					d => d.EndDate != null && (DateTimeOffset?)d.EndDate < limit
				)) return false;
				return true;
            }
        }
	}
}
