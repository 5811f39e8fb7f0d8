/*
 * Holds a recurrence pattern whose ScheduleType picks daily, weekly, monthly or yearly rules, with
 * separate field groups for each kind plus a start time, end time and play interval. Interval
 * counts default to 1 and the type defaults to Daily. The settings reference a clip and a display
 * template link by Id, and both Ids and both navigations are left out of data-member
 * serialization.
 */
using Calvora.Common;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Playlist.Clips;
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Playlist
{
    [CopyRestrictions(Common.CopyRestriction.ExplicitOnly, Common.MappingRestriction.NoRestriction)]
    public class RecurrenceSettings : BaseEntity
    {

        public RecurrenceType ScheduleType { get; set; } = RecurrenceType.Daily;


        [StringLength(60)]
        public string Name { get; set; }

        //For Daily Recurence Pattern
        public int DailyEveryXDays { get; set; } = 1;

        //Weekly
        public int WeeklyRecurEveryXWeeks { get; set; } = 1;

        public TimeSpan PlayEvery { get; set; }


        public TimeSpan StartTime { get; set; }
        ///// <summary>
        ///// The time on the day the content expires
        ///// </summary>
        public TimeSpan EndTime { get; set; }

        public bool DailyPlayEveryWeekDay { get; set; }

        //Which day should the content be played?
        public bool WeeklyPlayOnMonday { get; set; }
        public bool WeeklyPlayOnTuesday { get; set; }
        public bool WeeklyPlayOnWednesday { get; set; }
        public bool WeeklyPlayOnThursday { get; set; }
        public bool WeeklyPlayOnFriday { get; set; }
        public bool WeeklyPlayOnSaturday { get; set; }
        public bool WeeklyPlayOnSunday { get; set; }

        /// <summary>
        /// Defaults to EachDayOfMonth; the monthly day and month-interval fields below default to
        /// 1, while the week-day detail and day fields have no initializer and start at their
        /// type's default value.
        /// </summary>
        public MonthlyRecurrenceOption MonthlyOption { get; set; } = MonthlyRecurrenceOption.EachDayOfMonth;

        public int MonthlyDayXDay { get; set; } = 1;
        public int MonthlyDayEveryXMonth { get; set; } = 1;

        public RecurrenceDetailsList MonthlyWeekDayDetail { get; set; }

        public RecurrenceDaysList MonthlyWeekDayDay { get; set; }

        public int MonthlyWeekDayEveryXMonth { get; set; } = 1;

        

        public YearlyRecurrenceOption YearlyOption { get; set; } = YearlyRecurrenceOption.SpecificDayOfMonth;

        public int YearlyEveryXYears { get; set; } = 1;

        public RecurrenceMonthsList YearlyMonth { get; set; }

        public int YearlySpecificDay { get; set; } = 1;

        public RecurrenceDetailsList YearlyWeekDayDetail { get; set; }

        public RecurrenceDaysList YearlyWeekDayDay { get; set; }
        public RecurrenceMonthsList YearlyWeekDayMonth { get; set; }

        [IgnoreDataMember]
        public long ClipId { get; set; }


        /// <summary>
        /// Declared as a requirement bound to ClipId; the DisplayTemplateLink navigation below is
        /// bound the same way to DisplayTemplateLinkId.
        /// </summary>
        [IgnoreDataMember]
        [RelatedEntity(Common.RelationType.Requirement,"ClipId")]
        public Clip Clip { get; set; }


        [IgnoreDataMember]
        public long DisplayTemplateLinkId { get; set; }


        [IgnoreDataMember]
        [RelatedEntity(Common.RelationType.Requirement, "DisplayTemplateLinkId")]
        public DisplayTemplateLink DisplayTemplateLink { get; set; }

    }
}
