namespace Calvora.EvtaVel.Playlist
{
    public enum RecurrenceType
    {
        None,
        AllTime,
        Once,
        Custom,
        Daily,
        Weekly,
        Monthly,
        Yearly
    }

    public enum MonthlyRecurrenceOption
    {
        EachDayOfMonth
    }

    public enum YearlyRecurrenceOption
    {
        SpecificDayOfMonth
    }

    /// <summary>
    /// Which occurrence of a day in the month.
    /// </summary>
    public enum RecurrenceDetailsList
    {
        first,
        second,
        third,
        fourth,
        last
    }

    public enum RecurrenceDaysList
    {
        Day,
        Weekday,
        Weekendday,
        Sunday,
        Monday,
        Tuesday,
        Wednesday,
        Thursday,
        Friday,
        Saturday
    }

    /// <summary>
    /// January is 0; callers add one for the 1 to 12 month number.
    /// </summary>
    public enum RecurrenceMonthsList
    {
        January,
        February,
        March,
        April,
        May,
        June,
        July,
        August,
        September,
        October,
        November,
        December
    }
}
