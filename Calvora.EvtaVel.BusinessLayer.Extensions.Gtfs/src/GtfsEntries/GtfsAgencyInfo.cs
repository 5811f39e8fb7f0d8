using CsvHelper.Configuration.Attributes;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries;

/// <summary>
/// Smaller agency record carrying only the id, the timezone and the language, with no name, URL or
/// phone translations. The timezone is kept as the raw feed string, and any conversion happens
/// wherever it is read.
/// </summary>
public class GtfsAgencyInfo
{
    #region Public Properties

    /// <summary>
    /// Gets or sets the agency identifier.<br />
    /// Optionally present in gtfs feed.<br />
    /// A The agency_id field represents an ID for the transit agency.<br />
    /// The agency_id is dataset unique.<br />
    /// This field is optional for datasets that contain data for only one agency,but is required for feeds with data for more than one agency.<br />
    /// This option allows you to have multiple agencies in a single file that could be uploaded to EvtaVel so you don’t have to add a ton of providers.<br />
    /// Details here: https://developers.google.com/transit/gtfs/reference?csw=1#agencytxt<br />
    /// </summary>
    /// <value>
    /// The agency identifier.<br />
    /// </value>
    [Name("agency_id")]
    public string AgencyId { get; set; }

    /// <summary>
    /// Gets or sets the agency timezone.<br />
    /// Optionally present in gtfs feed.<br />
    /// Used to group agencies that are in the same timezone and if chosen we could apply a specific timezone based on agency rather than applying the specified timezone for the provider to all routes.<br />
    /// </summary>
    /// <value>
    /// The agency timezone.
    /// </value>
    [Name("agency_timezone")]
    public string AgencyTimezone { get; set; }

    /// <summary>
    /// Gets or sets the agency language used, this has multiple purposes @EvtaVel:<br />
    /// It must be present in all translation record to know how to format the translation.<br />
    /// Depending on reader settings, this language can be used instead of the default/reader language for all translation records<br />
    /// This sets the default language for the transit agency.
    /// </summary>
    /// <value>
    /// The agency language/locale.
    /// </value>
    public string AgencyLang { get; set; }

    #endregion Public Properties
}
