using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Calvora.Common;
using Ical.Net.CalendarComponents;
using Ical.Net.DataTypes;

namespace Calvora.EvtaVel.Data.Schedule
{
    public enum ScheduleTypes
    {
        Unknown,
        Directory,
        PlayerDisplayOnOff,
        PlayerUpgrade
    }

    /// <summary>
    /// How far ahead a schedule clip shows entries. Day, month and week periods start at the
    /// schedule's local midnight; CUSTOM covers NumberOfDays from today.
    /// </summary>
    public enum ScheduleLengthType
    {
        CURRENT_DAY,
        CURRENT_WEEK_SUNDAY,
        CURRENT_WEEK_MONDAY,
        CURRENT_MONTH,
        CUSTOM
    }

    /// <summary>
    /// A set of dated entries of an account group, read in the schedule's own timezone.
    /// </summary>
    public class Schedule : BaseEntity, IBaseEntityWithDates
    {
        public Schedule()
        {
        }

        public Schedule(ScheduleTypes scheduleType)
        {
            EntityType = scheduleType;
        }

        public ScheduleTypes EntityType { get; set; }

        public long AccountGroupId { get; set; }

        [RelatedEntity(RelationType.Parent, nameof(AccountGroupId))]
        public AccountGroup AccountGroup { get; set; }

        [StringLength(255)]
        public string Name { get; set; }

        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }

        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }

        public bool UsesSubjects { get; set; }
        public bool UsesResources { get; set; }
        public bool UsesStatus { get; set; }
        public bool UsesCategories { get; set; }

        /// <summary>
        /// A system time zone id; empty or unknown ids read as UTC.
        /// </summary>
        public string Timezone { get; set; }

        [RelatedEntityList(RelationType.Component, nameof(Id))]
        public List<ScheduleEntry> Entries { get; set; } = new List<ScheduleEntry>();

        public DateTime GetTimeInTimezone(DateTime utcTime) => GetTimeInTimezone(utcTime, Timezone);

        public static DateTime GetTimeInTimezone(DateTime utcTime, string timezone)
        {
            if (string.IsNullOrEmpty(timezone) || !TimeZoneInfo.TryFindSystemTimeZoneById(timezone, out TimeZoneInfo zone))
            {
                return utcTime;
            }
            return TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(utcTime, DateTimeKind.Utc), zone);
        }

        /// <summary>
        /// Keeps the entries overlapping the period the length type gives, counted from the
        /// current day in the timezone.
        /// </summary>
        public static IEnumerable<ScheduleEntry> FilterEntries(IEnumerable<ScheduleEntry> entries, ScheduleLengthType lengthType, string timezone, int numberOfDays)
        {
            DateTime today = GetTimeInTimezone(DateTime.UtcNow, timezone).Date;
            DateTime start = today;
            DateTime end;
            switch (lengthType)
            {
                case ScheduleLengthType.CURRENT_WEEK_SUNDAY:
                    start = today.AddDays(-(int)today.DayOfWeek);
                    end = start.AddDays(7);
                    break;
                case ScheduleLengthType.CURRENT_WEEK_MONDAY:
                    start = today.AddDays(-(today.DayOfWeek == DayOfWeek.Sunday ? 6 : (int)today.DayOfWeek - 1));
                    end = start.AddDays(7);
                    break;
                case ScheduleLengthType.CURRENT_MONTH:
                    start = new DateTime(today.Year, today.Month, 1);
                    end = start.AddMonths(1);
                    break;
                case ScheduleLengthType.CUSTOM:
                    end = today.AddDays(Math.Max(numberOfDays, 1));
                    break;
                default:
                    end = today.AddDays(1);
                    break;
            }
            return FilterEntries(entries, start, end, timezone);
        }

        /// <summary>
        /// Keeps the entries that overlap start to end, ordered by start. A recurring entry gives
        /// one copy per occurrence in that period, at the occurrence's times.
        /// </summary>
        public static IEnumerable<ScheduleEntry> FilterEntries(IEnumerable<ScheduleEntry> entries, DateTime start, DateTime end, string timezone)
        {
            return entries.Where(e => e != null).SelectMany(e => string.IsNullOrEmpty(e.RecurrenceRule) ? new[] { e } :
                    ScheduleEntryToCalendarEvent(e, timezone).GetOccurrences(new CalDateTime(start - (e.End - e.Start), timezone))
                        .TakeWhile(o => o.Period.StartTime.Value < end).Select(o => e.AtOccurrence(o.Period.StartTime.Value, o.Period.EffectiveEndTime.Value)))
                .Where(e => e.Start < end && e.End > start).OrderBy(e => e.Start).ToList();
        }

        /// <summary>
        /// Whether an entry, or an occurrence of a recurring one, covers the given time; entry
        /// times are read in the given timezone.
        /// </summary>
        public bool IsEntriesOnDate(DateTime date, string timezone)
        {
            var at = new CalDateTime(date, timezone);
            return Entries.Where(e => e != null).Any(e =>
            {
                var evt = ScheduleEntryToCalendarEvent(e, timezone);
                var from = new CalDateTime(date - (e.End - e.Start) - TimeSpan.FromDays(1), timezone);
                return evt.GetOccurrences(from).TakeWhile(o => o.Period.StartTime.CompareTo(at) <= 0)
                    .Any(o => o.Period.EffectiveEndTime.CompareTo(at) > 0);
            });
        }

        /// <summary>
        /// The entry as a calendar event, with its recurrence rule and exception dates.
        /// </summary>
        public static CalendarEvent ScheduleEntryToCalendarEvent(ScheduleEntry entry, string timezone)
        {
            var evt = new CalendarEvent
            {
                DtStart = new CalDateTime(entry.Start, timezone),
                DtEnd = new CalDateTime(entry.End, timezone),
                Summary = entry.Title
            };
            if (!string.IsNullOrEmpty(entry.RecurrenceRule))
            {
                evt.RecurrenceRules.Add(new RecurrencePattern(entry.RecurrenceRule));
            }
            if (!string.IsNullOrEmpty(entry.RecurrenceException))
            {
                // Exception dates are listed as iCalendar date-times (yyyyMMddTHHmmss[Z]), separated by ';' or ','.
                foreach (var ex in entry.RecurrenceException.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    evt.ExceptionDates.Add(new CalDateTime(ex.Trim()));
                }
            }
            return evt;
        }

        /// <summary>
        /// Drops the entries that ended before the current time in the timezone.
        /// </summary>
        public static IEnumerable<ScheduleEntry> RemoveExpired(IEnumerable<ScheduleEntry> entries, string timezone)
        {
            DateTime now = GetTimeInTimezone(DateTime.UtcNow, timezone);
            return entries.Where(e => e != null && (e.End >= now || !string.IsNullOrEmpty(e.RecurrenceRule))).ToList();
        }
    }
}
