/*
 * Expands iCalendar events into schedule entries inside a start/end window. Events are taken from
 * every calendar, recurring ones included, and each occurrence in the window becomes a
 * DirectoryScheduleEntry. The entries are then sorted by start time.
 */
using Ical.Net;
using Ical.Net.DataTypes;
using Calvora.EvtaVel.Data.Directory;
using Calvora.EvtaVel.Data.Schedule;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calvora.EvtaVel.BusinessLayer.Data.Schedule;

class IcsSchedulingData : SchedulingData<ScheduleEntry>
{
    private readonly List<ScheduleEntry> entries = new List<ScheduleEntry>();

    public override IEnumerable<ScheduleEntry> Entries => entries;

    public IcsSchedulingData(IEnumerable<Calendar> calendars, DateTime start, DateTime end)
    {
        foreach (var calendar in calendars)
        {
            // Keeps an event whose first instance starts at or after the window start and ends
            // before the window end. Any event with a recurrence rule is kept whatever its first
            // date, because its occurrences are filtered by the window below.
            var occurences = calendar.Events.Where(e => (e.DtStart.AsUtc >= start.ToUniversalTime() && e.DtStart.Add(e.EffectiveDuration).AsUtc < end.ToUniversalTime()) || e.RecurrenceRules.Any());
            foreach (var evnt in occurences)
            {
                // The event's location text fills both names of a room attached to every
                // occurrence of that event.
                var room = new DirectoryRoom
                {
                    NameEn = evnt.Location,
                    NameFr = evnt.Location
                };

                // The window is read as floating (local clock) times; CalDateTime takes no Local kind.
                foreach (var i in evnt.GetOccurrences(new CalDateTime(DateTime.SpecifyKind(start, DateTimeKind.Unspecified))).TakeWhileBefore(new CalDateTime(DateTime.SpecifyKind(end, DateTimeKind.Unspecified))))
                {

                    // Value is the clock time in the event's own zone, without the offset.
                    entries.Add(new DirectoryScheduleEntry
                    {
                        Start = i.Period.StartTime.Value,
                        End = i.Period.EffectiveEndTime.Value,
                        Title = evnt.Summary,
                        Description = evnt.Description?.Trim(),
                        IsAllday = evnt.IsAllDay,
                        Status = new List<ScheduleEntriesOccurrencesStatus> { new ScheduleEntriesOccurrencesStatus{  Status = evnt.Transparency == "TRANSPARENT" ? ScheduleOccurrenceStatusType.Available : ScheduleOccurrenceStatusType.Unavailable} },
                        Resource = room,
                    });
                }
            }
        }

        // Sorts the entries from all calendars together so they come out in start order.
        entries = entries.OrderBy(e => e.Start).ToList();
    }
}
