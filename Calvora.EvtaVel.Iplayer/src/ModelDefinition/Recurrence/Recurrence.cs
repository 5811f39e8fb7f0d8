/*
 * Models clip recurrence schedules for JSON. RecurrenceBase holds the shared start and end times,
 * the name, the PlayEvery interval and ScheduleType, and the Daily, Weekly, Monthly and Yearly
 * subclasses add their own fields. Each subclass has a parameterless constructor and one that
 * copies its type-specific values from a RecurrenceSettings, and every constructor sets
 * ScheduleType. Newtonsoft serialization goes through JsonInheritanceConverter, which finds the
 * possible concrete types through the KnownType method GetAllRecurrenceTypes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NJsonSchema.NewtonsoftJson.Converters;
using Newtonsoft.Json;
using System.Runtime.Serialization;
using Calvora.EvtaVel.Playlist;


namespace Calvora.EvtaVel.Iplayer.ModelDefinition.Recurrence
{
    /// <summary>
    /// The converter stores the concrete type in a "discriminator" JSON property, and on reading
    /// uses it to create the matching subclass.
    /// </summary>
    [JsonConverter(typeof(JsonInheritanceConverter), "discriminator")]
    [KnownType("GetAllRecurrenceTypes")]
    public class RecurrenceBase
    {
        /// <summary>
        /// Filled by the first GetAllRecurrenceTypes call and reused afterwards, so assemblies
        /// loaded later are never searched.
        /// </summary>
        private static List<Type> _RecurrenceTypes;

        public TimeSpan? StartTime { get; set; }

        public TimeSpan? EndTime { get; set; }

        public string Name { get; set; }

        public TimeSpan? PlayEvery { get; set; }

        public RecurrenceType ScheduleType { get; set; }

        /// <summary>
        /// Subclasses pass their own type here; PlaySettings also calls it directly for Once, which
        /// has no subclass.
        /// </summary>
        public RecurrenceBase(RecurrenceType recurrenceType)
        {
            ScheduleType = recurrenceType;
        }

        /// <summary>
        /// Without an argument the type is None, which PlaySettings never adds to its list.
        /// </summary>
        public RecurrenceBase()
        {
            ScheduleType = RecurrenceType.None;
        }

        /// <summary>
        /// Builds the list once, then returns the same cached list object on every call.
        /// </summary>
        public static IEnumerable<Type> GetAllRecurrenceTypes()
        {
            if (_RecurrenceTypes == null)
            {
                _RecurrenceTypes = [];
                // Only assemblies whose full name contains "Calvora" (case-sensitive) are
                // searched. A subclass elsewhere cannot be deserialized.
                foreach (TypeInfo t in AppDomain.CurrentDomain.GetAssemblies().Where(a => !(a.FullName.IndexOf("Calvora") == -1)).SelectMany<Assembly, TypeInfo>((Assembly a) => a.DefinedTypes))
                {
                    // IsAssignableFrom is also true for RecurrenceBase itself, so the base type is
                    // listed with its subclasses when its assembly passes the name filter.
                    if (typeof(RecurrenceBase).IsAssignableFrom(t))
                    {
                        _RecurrenceTypes.Add(t);
                    }
                }
            }
            return _RecurrenceTypes;
        }
    }


    public class RecurrenceDaily : RecurrenceBase
    {
        public int Daily_EveryXDay { get; set; }

        public bool Daily_PlayEveryWeekDay { get; set; }

        /// <summary>
        /// The parameterless constructors still set ScheduleType, here Daily, so an instance made
        /// without settings reports its subclass type.
        /// </summary>
        public RecurrenceDaily() : base(RecurrenceType.Daily) { }

        /// <summary>
        /// recurrenceSetting must not be null; only the two daily values are read from it.
        /// </summary>
        public RecurrenceDaily(RecurrenceSettings recurrenceSetting) : base(RecurrenceType.Daily)
        {
            Daily_EveryXDay = recurrenceSetting.DailyEveryXDays;
            Daily_PlayEveryWeekDay = recurrenceSetting.DailyPlayEveryWeekDay;
        }
    }

    public class RecurrenceMonthly : RecurrenceBase
    {
        public MonthlyRecurrenceOption Monthly_Option { get; set; }

        public int Monthly_Day_EveryXMonth { get; set; }

        public int Monthly_Day_XDay { get; set; }

        public RecurrenceDaysList Monthly_WeekDay_Day { get; set; }

        public RecurrenceDetailsList Monthly_WeekDay_Detail { get; set; }

        public int Monthly_WeekDay_EveryXMonth { get; set; }

        public RecurrenceMonthly() : base(RecurrenceType.Monthly) { }

        /// <summary>
        /// Both the day-of-month values and the weekday values are copied whatever Monthly_Option
        /// holds, so the unused ones keep their source values.
        /// </summary>
        public RecurrenceMonthly(RecurrenceSettings recurrenceSetting) : base(RecurrenceType.Monthly)
        {
            Monthly_Option = recurrenceSetting.MonthlyOption;
            Monthly_Day_EveryXMonth = recurrenceSetting.MonthlyDayEveryXMonth;
            Monthly_Day_XDay = recurrenceSetting.MonthlyDayXDay;
            Monthly_WeekDay_Day = recurrenceSetting.MonthlyWeekDayDay;
            Monthly_WeekDay_Detail = recurrenceSetting.MonthlyWeekDayDetail;
            Monthly_WeekDay_EveryXMonth = recurrenceSetting.MonthlyWeekDayEveryXMonth;
        }
    }

    /// <summary>
    /// One independent flag per weekday, so any combination of days can be set, plus the interval
    /// in weeks.
    /// </summary>
    public class RecurrenceWeekly : RecurrenceBase
    {
        public bool Weekly_PlayOnFriday { get; set; }

        public bool Weekly_PlayOnMonday { get; set; }

        public bool Weekly_PlayOnSaturday { get; set; }

        public bool Weekly_PlayOnSunday { get; set; }

        public bool Weekly_PlayOnThursday { get; set; }

        public bool Weekly_PlayOnTuesday { get; set; }

        public bool Weekly_PlayOnWednesday { get; set; }

        public int Weekly_RecurEveryXWeeks { get; set; }

        public RecurrenceWeekly() : base(RecurrenceType.Weekly) { }

        /// <summary>
        /// Each flag is copied from the matching setting; a setting with no day flags gives an
        /// instance with all seven false.
        /// </summary>
        public RecurrenceWeekly(RecurrenceSettings recurrenceSetting) : base(RecurrenceType.Weekly)
        {
            Weekly_PlayOnFriday = recurrenceSetting.WeeklyPlayOnFriday;
            Weekly_PlayOnMonday = recurrenceSetting.WeeklyPlayOnMonday;
            Weekly_PlayOnSaturday = recurrenceSetting.WeeklyPlayOnSaturday;
            Weekly_PlayOnSunday = recurrenceSetting.WeeklyPlayOnSunday;
            Weekly_PlayOnThursday = recurrenceSetting.WeeklyPlayOnThursday;
            Weekly_PlayOnTuesday = recurrenceSetting.WeeklyPlayOnTuesday;
            Weekly_PlayOnWednesday = recurrenceSetting.WeeklyPlayOnWednesday;
            Weekly_RecurEveryXWeeks = recurrenceSetting.WeeklyRecurEveryXWeeks;
        }
    }

    public class RecurrenceYearly : RecurrenceBase
    {
        public YearlyRecurrenceOption Yearly_Option { get; set; }

        public int Yearly_EveryXYears { get; set; }

        public RecurrenceMonthsList Yearly_Month { get; set; }

        public int Yearly_SpecificDay { get; set; }

        public RecurrenceDaysList Yearly_WeekDayDay { get; set; }

        public RecurrenceDetailsList Yearly_WeekDayDetail { get; set; }

        public RecurrenceMonthsList Yearly_WeekDayMonth { get; set; }

        public RecurrenceYearly() : base(RecurrenceType.Yearly) { }

        /// <summary>
        /// As in the monthly form, every yearly value is copied regardless of Yearly_Option;
        /// recurrenceSetting must not be null.
        /// </summary>
        public RecurrenceYearly(RecurrenceSettings recurrenceSetting) : base(RecurrenceType.Yearly)
        {
            Yearly_Option = recurrenceSetting.YearlyOption;
            Yearly_EveryXYears = recurrenceSetting.YearlyEveryXYears;
            Yearly_Month = recurrenceSetting.YearlyMonth;
            Yearly_SpecificDay = recurrenceSetting.YearlySpecificDay;
            Yearly_WeekDayDay = recurrenceSetting.YearlyWeekDayDay;
            Yearly_WeekDayDetail = recurrenceSetting.YearlyWeekDayDetail;
            Yearly_WeekDayMonth = recurrenceSetting.YearlyWeekDayMonth;
        }
    }
}
