/*
 * Defines the player-side model for clips and their data sources. IplayerClipBase flattens one of
 * four sources into one common shape: a display template link, a playlist clip, a web frame
 * component with its template link, or an urgent message. That shape holds id, name, order,
 * activity, play settings, transition and layout. ScreenClip adds a template configuration built
 * from the same link and converted XML dictionary. DataInfo groups ClipDataSourceInfo entries
 * under a width and height. Each entry keeps its not-available handling option as an enum name
 * string.
 */
using Calvora.EvtaVel.Playlist.Clips;

using System;
using System.Collections.Generic;
using Calvora.EvtaVel.Data.Weather;
using System.Linq;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Iplayer.XmlToJsonConverterUtil;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Messages;


namespace Calvora.EvtaVel.Iplayer.ModelDefinition
{
#pragma warning disable 0419

    /// <summary>
    /// Contains Clip data source information
    /// </summary>
    public class ClipDataSourceInfo
    {
        /// <summary>
        /// Clip data source Id
        /// </summary>
        public string DataSourceId { get; set; }

        public string MainDataNode { get; set; }

        /// <summary>
        /// Clip data source items per slide
        /// </summary>
        public string ItemsPerSlide { get; set; }

        /// <summary>
        /// Gets or sets na option.
        /// </summary>
        public string NAOption { get; set; } = DataNotAvailableHandlingOption.None.ToString();

        public string NAFilePath { get; set; }

        /// <summary>
        /// Gets or sets UniqueIndentifier.
        /// </summary>
        public string UniqueIdentifier { get; set; }

        /// <summary>
        /// Gets or sets the sub-index.
        /// </summary>
        public List<string> SubIndexes { get; set; } = new List<string>();

        /// <summary>
        /// Defines a new instance of ClipDataSourceInfo class
        /// </summary>
        public ClipDataSourceInfo() { }

        /// <summary>
        /// Defines a new instance of ClipDataSourceInfo class
        /// </summary>
        /// <param name="id">Clip data source Id</param>
        /// <param name="itemPerSlide">Clip data source items per slide</param>
        public ClipDataSourceInfo(string id, string uniqueIdentifier, string mainDataNode, string itemPerSlide, DataNotAvailableHandlingOption NAOption = DataNotAvailableHandlingOption.None, string NAFilePath = null)
        {
            // SubIndexes is not assigned here and starts as the empty list from its initializer.
            // The option parameter is converted to its member name before storing.
            this.DataSourceId = id;
            this.UniqueIdentifier = uniqueIdentifier;
            this.MainDataNode = mainDataNode;
            this.ItemsPerSlide = itemPerSlide;
            this.NAOption = NAOption.ToString();
            this.NAFilePath = NAFilePath;            
        }

        /// <summary>
        ///  Add sub-index to the list of indexes.
        /// </summary>
        /// <param name="elementId">The element id.</param>
        public void AddSubIndex(string elementId)
        {
            // A linear Contains check keeps the list free of duplicates and keeps first-insert
            // order; adding "a", "b", "a" leaves ["a", "b"].
            if (!SubIndexes.Contains(elementId))
            {
                SubIndexes.Add(elementId);
            }
        }
    }

    public class DataInfo
    {
        /// <summary>
        /// Data info width
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Data info height
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// A list of clip data source
        /// </summary>
        public List<ClipDataSourceInfo> DataSource { get; set; } = new List<ClipDataSourceInfo>();
    }

    public class DateFormat
    {
        /// <summary>
        /// Date format
        /// </summary>
        public string Format { get; set; }

        /// <summary>
        /// Date locale
        /// </summary>
        public string Locale { get; set; }
    }

    public class IplayerClipBase
    {
        public string Id { get; set; }

        public string OriginalId { get; set; }

        public bool Active { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Defaults to 1, and the web frame and urgent message constructors leave it there because
        /// they never assign Order.
        /// </summary>
        public int Order { get; set; } = 1;

        public Transition Transition { get; set; }

        public PlaySettings PlaySettings { get; set; }

        public IplayerLayout Layout { get; set; }

        /// <summary>
        /// With NullValueHandling.Ignore, a null provider id or refresh rate is left out of the
        /// JSON. RefreshOnDateChange has no such attribute and is written even when null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public long? DataProviderId { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public long? RefreshRate { get; set; }

        public bool? RefreshOnDateChange { get; set; }

        public DateTimeOffset LastUpdate { get; set; }

        /// <summary>
        /// Gets or sets the entity in use based on resource filter
        /// </summary>
        public IDictionary<string, ICollection<object>> EntitiesInUse { get; set; } = new Dictionary<string, ICollection<object>>();

        /// <summary>
        /// Creates empty play settings, transition and layout so that a freshly built instance has
        /// no null sub-object.
        /// </summary>
        public IplayerClipBase() {
            PlaySettings = new PlaySettings();
            Transition = new Transition();
            Layout = new IplayerLayout();
        }

        public IplayerClipBase(DisplayTemplateLink templateLink, Dictionary<string, object> transitionXmlDictionary)
        {
            Id = templateLink.Id.ToString();
            // A link without a template gets an empty name instead of a null dereference.
            Name = templateLink.Template is not null ? templateLink.Template.Name : "";
            Order = templateLink.Position;
            LastUpdate = templateLink.LastUpdate;
            Active = templateLink.Active;
            PlaySettings = new PlaySettings(templateLink.ValidityDates, templateLink.Playlength, templateLink.Schedules);
            Transition = new Transition(templateLink.TransitionType, templateLink.TransitionDuration);
            Layout = new IplayerLayout(templateLink, transitionXmlDictionary);
            EntitiesInUse = templateLink.GetEntitiesInUse();
        }

        public IplayerClipBase(Clip clip)
        {
            Id = clip.Id.ToString();
            Order = clip.Order;
            Name = clip.ClipTitle;
            Active = clip.Active;
            Transition = new Transition(clip.TransitionType, clip.TransitionDuration);
            PlaySettings = new PlaySettings(clip.ValidityDates, (int)clip.PlayLength, clip.ClipSchedules);
            Layout = new IplayerLayout();
            LastUpdate = clip.LastUpdate;
            // When the clip does not implement IEntityWithRefreshRate, RefreshRate stays null and
            // RefreshOnDateChange becomes false. A clip that does implement it passes its own
            // values through.
            RefreshRate = ((clip as IEntityWithRefreshRate)?.RefreshRate) ?? null;
            RefreshOnDateChange = ((clip as IEntityWithRefreshRate)?.RefreshOnDateChange) ?? false;
            DataProviderId = clip.DataProviderId;
            EntitiesInUse = clip.GetEntitiesInUse();
        }

        public IplayerClipBase(WebFrameComponent webComponent, DisplayTemplateLink modelLink)
        {
            Id = webComponent.ComponentId;
            // Requires modelLink.Template to be set, since its name is read directly.
            Name = modelLink.Template.Name;
            // Web frames are always active, with the default transition type and zero duration.
            // Validity dates and schedules come from the owning template link and play length is
            // zero. DataProviderId, RefreshRate and EntitiesInUse keep their defaults.
            Active = true;
            Transition = new Transition(default(Playlist.Transitions.TransitionType), 0);
            PlaySettings = new PlaySettings(modelLink.ValidityDates, 0, modelLink.Schedules);
            Layout = new IplayerLayout(webComponent);
            LastUpdate = webComponent.LastUpdate;
        }

        public IplayerClipBase(UrgentMessageConfig urgentMessage)
        {
            Id = urgentMessage.Id.ToString() ?? "";
            Name = urgentMessage.Name;
            Active = true;
            Transition = new Transition(default(Playlist.Transitions.TransitionType), 0);
            // Play settings are built from today's date rather than from any dates on the message,
            // with no schedules passed.
            PlaySettings = new PlaySettings(DateTime.Today, null, 0, null);
            Layout = new IplayerLayout();
            LastUpdate = urgentMessage.LastUpdate;
            EntitiesInUse = urgentMessage.GetEntitiesInUse();
        }
    }

    public class ScreenClip : IplayerClipBase
    {

        public TemplateConfig Config { get; set; }

        public ScreenClip() : base()
        {
            Config = new TemplateConfig();
        }

        public ScreenClip(DisplayTemplateLink templateLink, Dictionary<string, object> transitionXmlDictionary) : base(templateLink, transitionXmlDictionary)
        {
            // The base constructor runs first. The template configuration is then built from the
            // same link and converted XML dictionary.
            Config = new TemplateConfig(templateLink, transitionXmlDictionary);
        }
    }
}
