using CsvHelper.Configuration.Attributes;
using System;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries;

/// <summary>
/// One row of calendar_dates.txt. It is an exception to a service's regular week, and ExceptionType
/// tells whether service is added or removed on that date. The date text is turned into a DateTime
/// by GtfsDateTimeConverter rather than by default parsing, because of its YYYYMMDD layout.
/// </summary>
public class GtfsCalendarDatesEntry
{
    #region Public Properties

    /// <summary>
    /// Gets or sets the ID of the service.<br/>
    /// Mandatory if the file is present.<br/>
    /// A service_id contains an ID that uniquely identifies a set of dates when service is available for at least one route.<br/>
    /// This value is referenced from the trips.txt file.<br/>
    /// </summary>
    /// <value>
    /// The id of the service.
    /// </value>
    [Name("service_id")]
    public string ServiceId { get; set; }

    /// <summary>
    /// Gets or sets the date.<br/>
    /// Mandatory if the file is present.<br/>
    /// In YYYYMMDD format
    /// The service_date field specifies a particular date that has service exceptions from the typical week that are defined for the service ID.<br/>
    /// ex: “20180913” for September 13, 2018.
    /// </summary>
    /// <value>
    /// The date.
    /// </value>
    [Name("date")]
    [TypeConverter(typeof(GtfsDateTimeConverter))]
    public DateTime Date { get; set; }

    /// <summary>
    /// Gets or sets the type of the exception.<br/>
    /// Mandatory if the file is present.<br/>
    /// The exception_type field indicates whether service is available on the specified date or if the service has been removed for the specified date.<br/>
    /// enter 1 to indicate that service has been added for the specified date.<br/>
    /// enter 2 to indicate that service has been removed for the specified date.<br/>
    /// </summary>
    /// <value>
    /// The type of the exception.
    /// </value>
    [Name("exception_type")]
    public CalendarExceptionType ExceptionType { get; set; }

    #endregion Public Properties
}
