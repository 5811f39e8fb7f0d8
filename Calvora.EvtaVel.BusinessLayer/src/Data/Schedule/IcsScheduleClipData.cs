/*
 * Clip data for iCalendar sources. It works out the date window from the clip's length type and
 * builds IcsSchedulingData from the parsed calendars over that window, stamping the given last
 * update time.
 */
using Ical.Net;
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.Playlist.Clips;
using System;

using System.Collections.Generic;

namespace Calvora.EvtaVel.BusinessLayer.Data.Schedule;

public class IcsScheduleClipData : ScheduleClipData<ScheduleEntry>
{
    public IcsScheduleClipData(ScheduleClip scheduleClip, IEnumerable<Calendar> calendars, DateTimeOffset lastUpdate) : base(scheduleClip)
    {
        (var start, var end) = GetStartAndEnd(scheduleClip);
        Scheduling = new IcsSchedulingData(calendars, start, end);
        LastUpdate = lastUpdate;
    }

    /// <summary>
    /// Window bounds are local midnights except where noted. For CURRENT_DAY it runs from today to
    /// tomorrow. For CURRENT_MONTH it runs from today, not the first of the month, to the first of
    /// next month, so 15 March gives 15 March to 1 April. For CUSTOM it runs from today for
    /// NumberOfDays days. Any other length type throws.
    /// </summary>
    public static (DateTime start, DateTime end) GetStartAndEnd(ScheduleClip scheduleClip)
    {
        var startDate = DateTime.Today;
        // Renumbers the weekday so that Monday is 1 and Sunday is 7 instead of 0.
        var today = (int)((int)startDate.DayOfWeek == 0 ? DayOfWeek.Saturday + 1 : startDate.DayOfWeek);
        DateTime endDate;

        switch (scheduleClip.ScheduleLengthType)
        {
            case ScheduleLengthType.CURRENT_DAY:
                endDate = DateTime.Today.AddDays(1);
                break;
            case ScheduleLengthType.CURRENT_MONTH:
                endDate = new DateTime(startDate.Year, startDate.Month, 1).AddMonths(1);
                break;
            case ScheduleLengthType.CURRENT_WEEK_SUNDAY:
                // Steps back to this week's Sunday. On a Wednesday (3) it subtracts 3 days, and
                // the next line cuts off the time of day.
                startDate = DateTime.Now.AddDays(-(int)DateTime.Now.DayOfWeek);
                startDate = new DateTime(startDate.Year, startDate.Month, startDate.Day);
                endDate = startDate.AddDays(7);
                break;
            case ScheduleLengthType.CURRENT_WEEK_MONDAY:
                // Steps back to this week's Monday. On Wednesday, today is 3, so it subtracts 2
                // days. On Sunday, today is 7, so it subtracts 6 days, which lands on the previous
                // Monday.
                startDate = DateTime.Now.AddDays(-today + 1);
                startDate = new DateTime(startDate.Year, startDate.Month, startDate.Day);
                endDate = startDate.AddDays(7);
                break;
            case ScheduleLengthType.CUSTOM:
                endDate = startDate.AddDays(scheduleClip.NumberOfDays);
                break;
            default:
                throw new InvalidOperationException("Invalid ScheduleLengthType");
        }

        return (startDate, endDate);
    }
}
