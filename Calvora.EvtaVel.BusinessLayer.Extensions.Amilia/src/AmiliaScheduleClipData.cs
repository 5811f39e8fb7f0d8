/*
 * Turns Amilia activity occurrences or reservations into schedule entries for a schedule clip,
 * limited to a time window derived from the clip's length type. Each outer constructor first calls
 * GetStartAndEnd with the clip and an optional time zone. It then passes that window to the
 * matching AmiliaSchedulingData constructor, which filters, maps and orders the entries. Rooms are
 * built from each item's location, and the current time comes from DateTimeProvider.Now.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.Extensions.Amilia.Api;
using Calvora.EvtaVel.Data.Directory;
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.Playlist.Clips;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Amilia
{
    public class AmiliaScheduleClipData : ScheduleClipData<ScheduleEntry>
    {


        public AmiliaScheduleClipData(ScheduleClip scheduleClip,
        ICollection<ActivityOccurrence> data,
        ICollection<ActivityItem> activities, DateTimeOffset lastUpdate,
        TimeZoneInfo? timeZone = null) : base(scheduleClip)
        {
            var (start, end) = GetStartAndEnd(scheduleClip, timeZone);
            Scheduling = new AmiliaSchedulingData(data, activities, start, end);
            LastUpdate = lastUpdate;


        }
        public AmiliaScheduleClipData(ScheduleClip scheduleClip,
       ICollection<ReservationItem> data, DateTimeOffset lastUpdate,
        TimeZoneInfo? timeZone = null) : base(scheduleClip)
        {
            var (start, end) = GetStartAndEnd(scheduleClip, timeZone);
            Scheduling = new AmiliaSchedulingData(data, start, end);
            LastUpdate = lastUpdate;
        }

        /// <summary>
        /// The returned start and end are both midnights, and the filters below treat end as
        /// exclusive. Each bound gets the zone's UTC offset for its own date, so a daylight-saving
        /// change inside the window gives the two bounds different offsets.
        /// </summary>
        public static (DateTimeOffset start, DateTimeOffset end) GetStartAndEnd(ScheduleClip scheduleClip, TimeZoneInfo? timeZone = null)
        {
            timeZone ??= TimeZoneInfo.Local;
            var now = TimeZoneInfo.ConvertTimeFromUtc(DateTimeProvider.Now().UtcDateTime, timeZone);
            var start = now;
            // Sunday is mapped to 7 so that Monday-based weeks treat it as the last day; on a
            // Sunday the Monday case goes back six days.
            DayOfWeek weekday = start.DayOfWeek == DayOfWeek.Sunday ? DayOfWeek.Saturday + 1 : start.DayOfWeek;
            DateTime end;

            switch (scheduleClip.ScheduleLengthType)
            {
                case ScheduleLengthType.CURRENT_DAY:
                    // Start stays at now but is cut to today's midnight on return, so the window
                    // is the whole current day.
                    end = now.Date.AddDays(1);
                    break;
                case ScheduleLengthType.CURRENT_MONTH:
                    end = new DateTime(start.Year, start.Month, 1).AddMonths(1);
                    break;
                case ScheduleLengthType.CURRENT_WEEK_SUNDAY:
                    // DayOfWeek numbers Sunday as 0, so this lands on the latest Sunday, or on
                    // today when today is Sunday.
                    start = now.AddDays(-((int)now.DayOfWeek));
                    start = start.Date;
                    end = start.AddDays(7);
                    break;
                case ScheduleLengthType.CURRENT_WEEK_MONDAY:
                    // For a Wednesday (3) this adds -3 + 1 = -2 days, landing on Monday.
                    start = now.AddDays(-((int)weekday) + 1);
                    start = new DateTime(start.Year, start.Month, start.Day);
                    end = start.AddDays(7);
                    break;
                case ScheduleLengthType.CUSTOM:
                    // End is cut to its date on return, so NumberOfDays 3 covers today and the
                    // next two days.
                    end = now.AddDays(scheduleClip.NumberOfDays);
                    break;
                default:
                    throw new InvalidOperationException("Invalid ScheduleLengthType");
            }
            return (new DateTimeOffset(start.Date, timeZone.GetUtcOffset(start.Date)), new DateTimeOffset(end.Date, timeZone.GetUtcOffset(end.Date)));
        }
        public class AmiliaSchedulingData : SchedulingData<ScheduleEntry>
        {
            private readonly List<ScheduleEntry> entries = [];

            public AmiliaSchedulingData(ICollection<ActivityOccurrence> data, ICollection<ActivityItem> activitites, DateTimeOffset start, DateTimeOffset end)
            {

                var resources = new Dictionary<int, DirectoryRoom>();
                foreach (var occurrence in data)
                {
                    // Rooms are keyed by location id, so items at the same location share one room
                    // instance, even when some of them are skipped by the date filter.
                    resources.TryGetValue(occurrence.Location.Id, out var room);
                    if (room is null)
                    {
                        room = new DirectoryRoom() { Id = occurrence.Location.Id, NameFr = occurrence.Location.Name, NameEn = occurrence.Location.Name, UniqueIdentifier = occurrence.Location.Name };
                        resources.Add(occurrence.Location.Id, room);
                    }

                    // Only the occurrence start is tested, so an occurrence that runs past end is
                    // still kept.
                    if (occurrence.Start < start || occurrence.Start >= end)
                        continue;

                    // All-day means it starts exactly at midnight and lasts exactly one day.
                    // Title, description and category come from the first activity with the same
                    // id, and are null when no activity matches.
                    entries.Add(new DirectoryScheduleEntry()
                    {
                        Start = occurrence.Start.DateTime,
                        End = occurrence.End.DateTime,
                        Id = occurrence.Id,
                        IsAllday = (occurrence.Start.DateTime.TimeOfDay.TotalSeconds == 0 && occurrence.End.DateTime.Subtract(occurrence.Start.DateTime).TotalDays == 1),
                        Title = activitites.FirstOrDefault(a => a.Id == occurrence.ActivityId)?.Name,
                        Description = activitites.FirstOrDefault(a => a.Id == occurrence?.ActivityId)?.Description,
                        ResourceId = room.Id,
                        Resource = room,
                        Remark = activitites.FirstOrDefault(a => a.Id == occurrence?.ActivityId)?.CategoryName,
                        Status = [
                            new ScheduleEntriesOccurrencesStatus()
                            {
                               // A hidden activity makes the entry unavailable whatever its state;
                               // otherwise only the state Normal counts as available.
                               Status = activitites.FirstOrDefault(a => a.Id == occurrence.ActivityId)?.Status == "Hidden"? ScheduleOccurrenceStatusType.Unavailable: occurrence.State == "Normal" ?  ScheduleOccurrenceStatusType.Available : ScheduleOccurrenceStatusType.Unavailable
                            }
                        ]


                    });
                    // Sorting again after each add keeps entries ordered by Start.
                    entries = [.. entries.OrderBy(e => e.Start)];
                }
            }

            public AmiliaSchedulingData(ICollection<ReservationItem> data, DateTimeOffset start, DateTimeOffset end)
            {

                var resources = new Dictionary<int, DirectoryRoom>();
                foreach (var occurrence in data)
                {
                    resources.TryGetValue(occurrence.Location.Id, out var room);
                    if (room is null)
                    {
                        room = new DirectoryRoom() { Id = occurrence.Location.Id, NameFr = occurrence.Location.Name, NameEn = occurrence.Location.Name, UniqueIdentifier = occurrence.Location.Name };
                        resources.Add(occurrence.Location.Id, room);
                    }

                    if (occurrence.Start < start || occurrence.Start >= end)
                        continue;

                    // Reservations with a booking type named Tampon are dropped; a reservation
                    // with no booking type is kept.
                    if (occurrence.BookingType?.Name == "Tampon") continue;

                    // Every kept reservation is marked available, and its numeric id is hashed
                    // from the reservation id string.
                    entries.Add(new DirectoryScheduleEntry()
                    {
                        Start = occurrence.Start.DateTime,
                        End = occurrence.End.DateTime,
                        Id = StringToLongId(occurrence.ReservationId),
                        IsAllday = occurrence.AllDay,
                        Title = occurrence.Title,
                        Description = occurrence.AdminBooking?.Description,
                        ResourceId = room.Id,
                        Resource = room,
                        Remark = occurrence.Activity != null && !string.IsNullOrEmpty(occurrence.Activity?.CategoryName) ? occurrence.Activity.CategoryName : null,
                        Status = [
                            new ScheduleEntriesOccurrencesStatus()
                            {
                               Status = ScheduleOccurrenceStatusType.Available
                            }
                        ]


                    });
                    entries = [.. entries.OrderBy(e => e.Start)];
                }
            }

            public override IEnumerable<ScheduleEntry> Entries => entries;

        
            /// <summary>
            /// Each character multiplies the running value by 31 and adds its code. For example,
            /// "A" gives 1125899906842597*31+65 = 34902897112120572. An empty string returns the
            /// seed, and different strings can give the same value.
            /// </summary>
            public static long StringToLongId(string input)
            {
                long hash = 1125899906842597L;

                foreach (char c in input)
                {
                    hash = 31 * hash + c;
                }

                return hash;
            }
        }
    }
}
