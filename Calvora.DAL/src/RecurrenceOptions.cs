/*
 * Holds one recurrence rule as flat columns: a play interval in seconds, a recurrence type, a
 * start and end time, and separate field groups for daily, weekly, monthly and yearly repetition.
 * The entity points to one clip link and one display model link.
 */
using System;

namespace Calvora.DAL.Entities;

public class RecurrenceOptions : NorleTroEntity
{
    // BASICS
    public string? Name { get; set; }
    /// <summary>
    /// Seconds to play
    /// </summary>
    public Int32 PlayEveryXSeconds { get; set; }
    public Byte RecurrenceType { get; set; }
    /// <summary>
    /// Start and end are stored as raw long values, and this class sets no unit, order or range for
    /// them.
    /// </summary>
    public long StartTime { get; set; }
    public long EndTime { get; set; }
    public Int32 DailyEveryXdays { get; set; }
    public Byte DailyPlayEveryWeekDay { get; set; }
    public Int32 WeeklyRecurEveryXweeks { get; set; }
    /// <summary>
    /// Weekly rules use one byte per weekday, Monday through Sunday, rather than a single packed
    /// mask.
    /// </summary>
    public Byte WeeklyPlayOnMonday { get; set; }
    public Byte WeeklyPlayOnTuesday { get; set; }
    public Byte WeeklyPlayOnWednesday { get; set; }
    public Byte WeeklyPlayOnThursday { get; set; }
    public Byte WeeklyPlayOnFriday { get; set; }
    public Byte WeeklyPlayOnSaturday { get; set; }
    public Byte WeeklyPlayOnSunday { get; set; }
    /// <summary>
    /// Monthly and yearly rules each pair an option byte with two field sets, one for a fixed day
    /// and one for a weekday detail.
    /// </summary>
    public Byte MonthlyOption { get; set; }
    public Int32 MonthlyDayXday { get; set; }
    public Int32 MonthlyDayEveryXmonth { get; set; }
    public Byte MonthlyWeekDayDetail { get; set; }
    public Int32 MonthlyWeekDayDay { get; set; }
    public Int32 MonthlyWeekDayEveryXmonth { get; set; }
    public Byte YearlyOption { get; set; }
    public Int32 YearlyEveryXyears { get; set; }
    public Int32 YearlyMonth { get; set; }
    public Int32 YearlySpecificDay { get; set; }
    public Byte YearlyWeekDayDetail { get; set; }
    public Byte YearlyWeekDayDay { get; set; }
    public Int32 YearlyWeekDayMonth { get; set; }

    // RELATIONSHIPS
    public LinkClipRecurrenceOption LinkClipRecurrenceOptions { get; set; } = null!;
    public LinkDisplayModelRecurrenceOption LinkDisplayModelRecurrenceOptions { get; set; } = null!;

}
