/*
 * Builds the schedule data of a schedule clip from facility event calendars. The constructor first
 * computes a whole-day window from the clip's length type, then LudikSchedulingData walks every
 * calendar, turns its facility into a DirectoryRoom, and keeps events that have a reservation,
 * have a wanted status and start inside the window. Each kept event becomes a
 * DirectoryScheduleEntry, and Entries returns them sorted by start. The current time comes from
 * DateTimeProvider, so the window follows whatever clock is assigned there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calvora.EvtaVel.BusinessLayer.Extensions.MelraRa.Api;
using Calvora.EvtaVel.Data.Directory;
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.Playlist.Clips;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.MelraRa
{
    public class LudikScheduleClipData : ScheduleClipData<ScheduleEntry>
    {
        public LudikScheduleClipData(ScheduleClip scheduleClip, ICollection<FacilityEventCalendar> data, DateTimeOffset lastUpdate, List<FacilityEventStatus> eventStatus)
            : base(scheduleClip)
        {
            // The window is computed before the scheduling data because the event filter needs it.
            var (start, end) = GetStartAndEnd(scheduleClip);
            Scheduling = new LudikSchedulingData(data, start, end, eventStatus);
            LastUpdate = lastUpdate;
        }

        /// <summary>
        /// Both results are truncated to midnight, giving a window of whole days with an inclusive
        /// start and an exclusive end.
        /// </summary>
        public static (DateTime Start, DateTime End) GetStartAndEnd(ScheduleClip scheduleClip)
        {
            var start = DateTimeProvider.Now();
            // Maps Sunday (0) to 7, so a week runs from Monday = 1 to Sunday = 7. On a Wednesday
            // this gives 3.
            var currentDow = start.DayOfWeek == 0 ? 7 : (int)start.DayOfWeek;
            DateTime end;

            switch (scheduleClip.ScheduleLengthType)
            {
                case ScheduleLengthType.CURRENT_DAY:
                    // Start keeps the current time here but is cut to midnight on return, giving
                    // today 00:00 to tomorrow 00:00.
                    var date = DateTimeProvider.Now().Date;
                    end = date.AddDays(1);
                    break;
                case ScheduleLengthType.CURRENT_MONTH:
                    // Runs from the first of this month to the first of the next month.
                    start = new DateTime(start.Year, start.Month, 1);
                    end = start.AddMonths(1);
                    break;
                case ScheduleLengthType.CURRENT_WEEK_SUNDAY:
                    // Steps back by the raw DayOfWeek, in which Sunday is 0. A Wednesday goes back
                    // 3 days to Sunday, and a Sunday stays on itself.
                    start = DateTimeProvider.Now().AddDays(-(int)DateTimeProvider.Now().DayOfWeek);
                    start = new DateTime(start.Year, start.Month, start.Day);
                    end = start.AddDays(7);
                    break;
                case ScheduleLengthType.CURRENT_WEEK_MONDAY:
                    // Steps back currentDow - 1 days. Wednesday (3) goes back 2 days to Monday,
                    // and Sunday (7) goes back 6 days to the previous Monday.
                    start = DateTimeProvider.Now().AddDays(-currentDow + 1);
                    start = new DateTime(start.Year, start.Month, start.Day);
                    end = start.AddDays(7);
                    break;
                case ScheduleLengthType.CUSTOM:
                    // Example: NumberOfDays 3 on a Wednesday at 15:00 gives Wednesday 00:00 to
                    // Saturday 00:00 after truncation. With NumberOfDays 0, start equals end, so
                    // no event passes the filter.
                    end = start.AddDays(scheduleClip.NumberOfDays);
                    break;
                default:
                    // Any other length type throws.
                    throw new InvalidOperationException("Invalid ScheduleLengthType");
            }

            return (start.Date, end.Date);
        }

        public class LudikSchedulingData : SchedulingData<ScheduleEntry>
        {
            /// <summary>
            /// Filled and sorted only in the constructor. Readonly still allows the reassignment
            /// done there.
            /// </summary>
            private readonly List<ScheduleEntry> entries = new();

            public LudikSchedulingData(ICollection<FacilityEventCalendar> data, DateTime start, DateTime end, List<FacilityEventStatus> eventStatus)
            {
                foreach (var calendar in data)
                {
                    var room = new DirectoryRoom()
                    {
                        Id = calendar.FacilityId,
                        NameEn = calendar.FacilityNameEN,
                        NameFr = calendar.FacilityNameFR,
                        UniqueIdentifier = calendar.FacilityCode,
                    };

                    // An empty eventStatus list keeps only Confirmed events, and a non-empty list
                    // keeps events whose status it contains. Only StartDateTime is tested against
                    // [start, end), so an event may end after the window.
                    foreach (var ludikEvent in (calendar.FacilityEvents ?? []).Where(e => e.Reservation != null
                                && ((eventStatus.Count == 0 && e.FacilityEventStatus == FacilityEventStatus.Confirmed) || eventStatus.Contains(e.FacilityEventStatus))
                                && e.StartDateTime >= start
                                && e.StartDateTime < end))
                    {
                        // A missing or non-numeric Id leaves id at 0.
                        long.TryParse(ludikEvent.Id, out var id);
                        // IsAllday is true only for an event that starts at midnight and lasts
                        // exactly one day, such as 00:00 to 00:00 the next day. A two-day event
                        // from midnight is not all-day. The status maps InPlanification to
                        // DisplayedHighlighted, Cancelled to Unavailable and Confirmed or Reported
                        // to Available.
                        entries.Add(new DirectoryScheduleEntry
                        {
                            Start = ludikEvent.StartDateTime,
                            End = ludikEvent.EndDateTime,
                            Id = id,
                            IsAllday = ludikEvent.StartDateTime.TimeOfDay.TotalSeconds == 0
                                ? ludikEvent.EndDateTime.Subtract(ludikEvent.StartDateTime).TotalDays == 1
                                : false,
                            Title = ludikEvent.Reservation?.EventName,
                            Description = ludikEvent.Reservation?.AdditionalInformation,
                            ResourceId = calendar.FacilityId,
                            Resource = room,
                            Remark = ludikEvent.Reservation?.Remark,
                            Status = new List<ScheduleEntriesOccurrencesStatus> { new() { Status = ludikEvent.FacilityEventStatus == FacilityEventStatus.InPlanification
                                ? ScheduleOccurrenceStatusType.DisplayedHighlighted
                                : (ludikEvent.FacilityEventStatus == FacilityEventStatus.Cancelled)
                                    ? ScheduleOccurrenceStatusType.Unavailable
                                    : ScheduleOccurrenceStatusType.Available } }
                        });
                    }

                    // Re-sorting after each calendar keeps the list ordered by Start. OrderBy is
                    // stable, so entries with equal starts keep the order in which they were
                    // added.
                    entries = entries.OrderBy(e => e.Start).ToList();
                }
            }

            /// <summary>
            /// Returns the internal list itself.
            /// </summary>
            public override IEnumerable<ScheduleEntry> Entries => entries;

        }
    }
}
