using Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries;
using Calvora.EvtaVel.Data.Transport;
using System.Collections.Generic;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs;

/// <summary>
/// Route record keyed by a string id whose trips must be GtfsTripData or a subclass. Each display
/// text has a paired translation list. Those lists have no initializer here, so they stay null
/// until the loader assigns them, and readers must check for null. RouteColor and RouteTextColor
/// default to white and black, so a route whose feed gives no colors still renders as black text on
/// a white badge. Platform, Headsign and their translations are virtual so a derived route type can
/// supply them another way. HasAlert and HasMessage are plain flags with no logic here; whatever
/// attaches alerts or messages to the route must set them.
/// </summary>
public class GtfsRouteData<TripDataType> : RouteData<string, TripDataType>
    where TripDataType : GtfsTripData
{
    #region Public Properties

    /// <summary>
    /// Gets or sets the Agency id from the gtfs
    /// </summary>
    /// <value>
    /// The agency id.
    /// </value>
    public string AgencyId { get; set; }

    /// <summary>
    /// Gets or sets the agency name
    /// </summary>
    /// <value>
    /// The agency name.
    /// </value>
    public string AgencyName { get; set; }

    /// <summary>
    /// Gets or sets the agency name translations
    /// </summary>
    /// <value>
    /// The agency name translations.
    /// </value>
    public List<TranslationValue> AgencyNameTranslations { get; set; }

    /// <summary>
    /// Gets or sets the route short name from the gtfs
    /// </summary>
    /// <value>
    /// The route short name.
    /// </value>
    public string RouteShortName { get; set; }

    /// <summary>
    /// Gets or sets the route short name translations
    /// </summary>
    /// <value>
    /// The route short name translations.
    /// </value>
    public List<TranslationValue> RouteShortNameTranslations { get; set; }

    /// <summary>
    /// Gets or sets the Trip Route Long Name from the GTFS
    /// </summary>
    /// <value>
    /// The route description.
    /// </value>
    public string RouteDescription { get; set; }

    /// <summary>
    /// Gets or sets the route long name translations
    /// </summary>
    /// <value>
    /// The route long name translations.
    /// </value>
    public List<TranslationValue> RouteDescriptionTranslations { get; set; }

    /// <summary>
    /// Gets or sets the StopLabel from the Stop HeadSign
    /// </summary>
    /// <value>
    /// The stop label.
    /// </value>
    public string StopLabel { get; set; }

    /// <summary>
    /// Gets or sets the stop label translations
    /// </summary>
    /// <value>
    /// The stop label translations.
    /// </value>
    public List<TranslationValue> StopLabelTranslations { get; set; }

    /// <summary>
    /// Gets or sets the Platform from GTFS
    /// </summary>
    /// <value>
    /// The platform.
    /// </value>
    public virtual string Platform { get; set; }

    /// <summary>
    /// Gets or sets the platform translations
    /// </summary>
    /// <value>
    /// The platform translations.
    /// </value>
    public virtual List<TranslationValue> PlatformTranslations { get; set; }

    /// <summary>
    /// Gets or sets the Platform Destination from the Trip HeadSign on GTFS
    /// </summary>
    /// <value>
    /// The headsign.
    /// </value>
    public virtual string Headsign { get; set; }

    /// <summary>
    /// Gets or sets the head sing translations
    /// </summary>
    /// <value>
    /// The head sing translations.
    /// </value>
    public virtual List<TranslationValue> HeadsignTranslations { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance has alert.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance has alert; otherwise, <c>false</c>.
    /// </value>
    public bool HasAlert { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance has message.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance has message; otherwise, <c>false</c>.
    /// </value>
    public bool HasMessage { get; set; }

    /// <summary>
    /// Gets or sets the route label translations
    /// </summary>
    /// <value>
    /// The route label translations.
    /// </value>
    public List<TranslationValue> RouteLabelTranslations { get; set; }

    /// <summary>
    /// Gets or sets color of the route.
    /// </summary>
    /// <value>
    /// The color of the route.
    /// </value>
    public string RouteColor { get; set; } = "#FFFFFF";

    /// <summary>
    /// Gets or sets the color of the route text.
    /// </summary>
    /// <value>
    /// The color of the route text.
    /// </value>
    public string RouteTextColor { get; set; } = "#000000";

    #endregion Public Properties
}
