using CsvHelper.Configuration.Attributes;
using System.Collections.Generic;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries;

/// <summary>
/// One row of agency.txt. CsvHelper binds each property to the column named in its Name attribute.
/// Per the id remarks, AgencyId may be blank in a single-agency feed, so it cannot be assumed to be
/// present. Name, URL and phone start as empty lists rather than null.
/// </summary>
public class GtfsAgencyEntry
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
    /// Gets or sets the agency language.<br />
    /// This sets the default language for the transit agency and will be used to split/format text between Primary/Secondary language (text~otherLangText) and its respective translation based on its language.
    /// </summary>
    /// <value>
    /// The agency language.
    /// </value>
    [Name("agency_lang")]
    public string AgencyLang { get; set; }

    /// <summary>
    /// Gets or sets the agency name.
    /// </summary>
    /// <value>
    /// The name of the agency.
    /// </value>
    [Name("agency_name")]
    public List<TranslationValue> AgencyName { get; set; } = [];

    /// <summary>
    /// Gets or sets the agency URL.
    /// </summary>
    /// <value>
    /// The agency URL.
    /// </value>
    [Name("agency_url")]
    public List<TranslationValue> AgencyUrl { get; set; } = [];

    /// <summary>
    /// Gets or sets the agency phone.
    /// </summary>
    /// <value>
    /// The agency phone.
    /// </value>
    [Name("agency_phone")]
    public List<TranslationValue> AgencyPhone { get; set; } = [];

    #endregion Public Properties
}
