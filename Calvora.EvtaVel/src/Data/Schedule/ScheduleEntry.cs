using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Calvora.Common;

namespace Calvora.EvtaVel.Data.Schedule
{
    /// <summary>
    /// One event of a schedule; Start and End are in the schedule's timezone.
    /// </summary>
    public class ScheduleEntry : BaseEntity, IBaseEntityWithDates
    {
        public long ScheduleId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Parent, nameof(ScheduleId))]
        public Schedule Schedule { get; set; }

        [StringLength(255)]
        public string Title { get; set; }

        public string Description { get; set; }

        public string Remark { get; set; }

        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }

        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }

        public DateTime Start { get; set; }

        public DateTime End { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public bool IsAllday { get; set; }

        /// <summary>
        /// iCalendar recurrence rule and exception dates of a recurring entry.
        /// </summary>
        public string RecurrenceRule { get; set; }

        public string RecurrenceException { get; set; }

        /// <summary>
        /// The dates of RecurrenceException, listed as iCalendar date-times separated by ';' or ','.
        /// </summary>
        public List<DateTime> GetRecurrenceException()
        {
            return RecurrenceException.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(ex => new Ical.Net.DataTypes.CalDateTime(ex.Trim()).Value).ToList();
        }

        /// <summary>
        /// The recurring entry this one is an exception of; 0 when none.
        /// </summary>
        public long OriginalScheduleEntryId { get; set; }

        [RelatedEntityList(RelationType.Child, nameof(ScheduleEntriesOccurrencesStatus.ScheduleEntryId))]
        public List<ScheduleEntriesOccurrencesStatus> Status { get; set; } = new List<ScheduleEntriesOccurrencesStatus>();

        /// <summary>
        /// A copy of this entry as one of its occurrences: the given times and no recurrence.
        /// </summary>
        public ScheduleEntry AtOccurrence(DateTime start, DateTime end)
        {
            var occurrence = (ScheduleEntry)MemberwiseClone();
            (occurrence.Start, occurrence.End, occurrence.RecurrenceRule, occurrence.RecurrenceException) = (start, end, null, null);
            return occurrence;
        }
    }

    public enum ScheduleOccurrenceStatusType
    {
        Available,
        Unavailable,
        DisplayedHighlighted
    }

    /// <summary>
    /// The status of one occurrence of an entry.
    /// </summary>
    public class ScheduleEntriesOccurrencesStatus : BaseEntity
    {
        public long ScheduleEntryId { get; set; }

        public DateTime OccurrenceDate { get; set; }

        public ScheduleOccurrenceStatusType Status { get; set; }

        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }
    }

    public interface IScheduleEntryWithResource
    {
        long? ResourceId { get; }

        DateTimeOffset? ResourceLastUpdate { get; }
    }

    public interface IScheduleEntryWithSubjects
    {
        List<DirectoryScheduleEntrySubject> Subjects { get; }

        DateTimeOffset? SubjectsLastUpdate { get; }
    }

    /// <summary>
    /// The entries a schedule clip shows.
    /// </summary>
    public abstract class SchedulingData<ScheduleEntryType> where ScheduleEntryType : ScheduleEntry
    {
        [DataMember]
        public abstract IEnumerable<ScheduleEntryType> Entries { get; }
    }
}
