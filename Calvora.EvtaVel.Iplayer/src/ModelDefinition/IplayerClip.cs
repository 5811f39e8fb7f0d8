/*
 * Turns a playlist clip, a web frame component or an urgent message configuration into the
 * serializable clip model the player reads. That model holds a name/value Config list, a list of
 * data source descriptors and a layout made of layer dictionaries. The main constructor copies
 * type-specific settings and resolves the template, falling back to a message collection's
 * template. It then builds data sources and picks the layout: elements converted from the
 * definition XML, one HTML layer, or one media, web, input, stream or slides layer placed at the
 * origin. Playlist clips build their child playlist recursively unless the child already appears
 * among the ancestors, which marks the clip as skipped.
 */
using Calvora.Common;
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Messages;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Files;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Template;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace Calvora.EvtaVel.Iplayer.ModelDefinition
{
    /// <summary>
    /// Each constructor fills the collections itself, so an instance never depends on property
    /// initializers; the clip constructor is the only one that adds the three paging entries to
    /// Config.
    /// </summary>
    public class IplayerClip : IplayerClipBase
    {
        /// <summary>
        /// Holds the clip type enum name, or "webComponent" for instances built from a web frame
        /// component.
        /// </summary>
        public string Type { get; set; }
        public bool IsFullScreen { get; set; }
        /// <summary>
        /// True only for message clips whose PlayAllInASingleSlide is set; every other constructor
        /// path leaves it false.
        /// </summary>
        public bool UnIndex { get; set; }
        public bool ShuffleData { get; set; }
        public MultiLanguage MultiLanguage { get; set; }
        /// <summary>
        /// Descriptors that pair a template data source name with the clip's data identifier, main
        /// data node, items per slide and the handling used when data is missing.
        /// </summary>
        public List<ClipDataSourceInfo> DataSources { get; set; }
        /// <summary>
        /// Gets one optional flag per template data source link and per fixed transport source, but
        /// only one flag for each message "items"/"=" pair.
        /// </summary>
        public List<bool> IsDataSourcesOptional { get; set; }
        /// <summary>
        /// Set only for playlist clips whose child playlist is not already an ancestor; otherwise
        /// it stays null.
        /// </summary>
        public IplayerPlaylist Playlist { get; set; }
        /// <summary>
        /// Each entry is a two-element list of a setting name and its value, for example {
        /// "Paging_PagePlaylength", "10" }.
        /// </summary>
        public List<object> Config { get; set; }
        /// <summary>
        /// Becomes true when the layout definition ends up null, as with a playlist cycle; an empty
        /// definition list still counts as playable.
        /// </summary>
        public bool Skip { get; set; }
        public bool? InIntro { get; set; }
        /// <summary>
        /// Created only when the resolved template has an intro definition.
        /// </summary>
        public IplayerIntro ClipIntro { get; set; }
        public bool IsDefault { get; set; }
        public bool DoesNotEnd { get; set; }
        public int Priority { get; set; }
        public byte Volume { get; set; }
        /// <summary>
        /// Newtonsoft omits these transport settings from the JSON when they are null, so
        /// non-transport clips do not carry them; the last four properties have no such attribute
        /// and serialize as null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? TransportClipNextTripsCount { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? TransportClipNextGroupsCount { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? TransportClipMinutesBeforeNextTrips { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? TransportClipSortBy { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? TransportClipGroupBy { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public List<string> TransportClipStopsFilters { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public List<Calvora.EvtaVel.Playlist.Clips.RouteFilter> TransportClipRoutesFilters { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool? TransportClipShowCancelledTrips { get; set; }
        public bool? TransportClipShowSkippedTrips { get; set; }
        /// <summary>
        /// Stores the transport clip's realtime configuration enum as its numeric byte value.
        /// </summary>
        public byte? TransportClipRealtimeConfiguration { get; set; }
        public bool? TransportClipRetrieveTrips { get; set; }
        public bool? TransportClipRetrieveMessages { get; set; }

        /// <summary>
        /// Parameterless constructor used when the model is created empty, for example by a JSON
        /// deserializer; it makes the collections non-null but leaves Type, Playlist, ClipIntro and
        /// Layout unset.
        /// </summary>
        public IplayerClip()
        {
            MultiLanguage = new MultiLanguage();
            DataSources = new List<ClipDataSourceInfo>();
            IsDataSourcesOptional = new List<bool>();
            Config = new List<object>();
        }

        /// <summary>
        /// Main conversion path; parent is the playlist that owns this clip and is walked upward to
        /// detect playlists that contain themselves.
        /// </summary>
        public IplayerClip(Clip clip, IplayerPlaylist parent = null) : base(clip)
        {
            Type = clip.ClipType.ToString();
            IsFullScreen = clip.PlayFullScreen;
            IsDefault = clip.IsDefaultClip;
            DoesNotEnd = clip.DoesNotEnd;
            Priority = clip.Priority;
            Volume = clip.Volume;
            if (clip.ClipType == PlaylistClipType.Message)
            {
                // Message clips map their single-slide setting onto UnIndex; the cast assumes a
                // Message clip type is always a MessageClip.
                UnIndex = (clip as MessageClip).PlayAllInASingleSlide;

            }
            else if (clip.ClipType == PlaylistClipType.Transport)
            {
                // Transport settings are copied one to one; these fields stay null for every other
                // clip type and so drop out of the JSON.
                TransportClipStopsFilters = (clip as TransportClip).StopsFilters;
                TransportClipRoutesFilters = (clip as TransportClip).RoutesFilters;
                TransportClipNextTripsCount = (clip as TransportClip).NextTripsCount;
                TransportClipNextGroupsCount = (clip as TransportClip).NextGroupsCount;
                TransportClipMinutesBeforeNextTrips = (clip as TransportClip).MinutesBeforeNextTrips;
                TransportClipSortBy = (clip as TransportClip).SortBy;
                TransportClipGroupBy = (clip as TransportClip).GroupBy;
                TransportClipShowCancelledTrips = (clip as TransportClip).ShowCancelledTrips;
                TransportClipRealtimeConfiguration = (byte)(clip as TransportClip).RealtimeConfiguration;
                TransportClipRetrieveTrips = (clip as TransportClip).RetrieveTrips;
                TransportClipRetrieveMessages = (clip as TransportClip).RetrieveMessages;
                TransportClipShowSkippedTrips = (clip as TransportClip).ShowSkippedTrips;
            }
            else
            {
                // Covers all clip types that are neither message nor transport; the transport
                // branch leaves UnIndex at its default false.
                UnIndex = false;
            }
            ShuffleData = clip.ShuffleData;
            // MultiLanguage is rebuilt from the clip here, while the other constructors create an
            // empty instance.
            MultiLanguage = new MultiLanguage(clip);
            DataSources = new List<ClipDataSourceInfo>();
            IsDataSourcesOptional = new List<bool>();
            Config = new List<object>();

            //Set clip configuration data
            if (clip.ClipDynamicFieldList != null)
            {
                // The three paging keys are filtered out of the dynamic fields so that they appear
                // exactly once, added below from the clip's own paging properties.
                foreach (ClipDynamicField field in clip.ClipDynamicFieldList.Where(c => c.Definition.Name != "Paging_ClipPlaylengthByPaging" && c.Definition.Name != "Paging_PagePlaylength" && c.Definition.Name != "Paging_ElementPlaylength"))
                {
                    // Dynamic field order is kept, and the paging entries always come last in
                    // Config.
                    Config.Add(new List<object> { field.Definition.Name, field.Value });
                }
            }

            // The boolean becomes a string flag: true gives "1" and false gives "0".
            Config.Add(new List<object> { "Paging_ClipPlaylengthByPaging", clip.DataPagingUsePagingAsPlaylength ? "1" : "0" });
            Config.Add(new List<object> { "Paging_PagePlaylength", clip.DataPagingPagePlaylength.ToString() });
            Config.Add(new List<object> { "Paging_ElementPlaylength", clip.DataPagingAdditionalPlaylengthPerElement.ToString() });


            // rect is filled by the XML converter with the layout width, height and the data
            // sources found in the definition; it stays at its defaults when no definition XML
            // exists.
            DataInfo rect = new DataInfo();
            List<object> jsonDefinition = new List<object>();
            bool isMessageClip = clip.ClipType == PlaylistClipType.Message;
            string clipDefinition = null;
            string clipDefinitionHtml = null;
            string clipModelId = null;
            DateTimeOffset? lastUpdate = null;
            var clipTemplate = clip.Template;
            // A message clip without its own template uses the template of its message collection,
            // so message clips keep working when only the collection defines the look.
            if (clipTemplate == null && clip.ClipType == PlaylistClipType.Message)
            {
                clipTemplate = (clip as MessageClip).MessageCollection.Template;
            }

            if (clipTemplate != null)
            {
                clipDefinition = clipTemplate.Definition;
                clipDefinitionHtml = clipTemplate.DefinitionHtml;
                clipModelId = clipTemplate.Id.ToString();
                lastUpdate = clipTemplate.LastUpdate;
                // The intro is built from the same template, and the flag tells it whether it
                // belongs to a message clip.
                if (clipTemplate.IntroDefinition != null)
                {
                    ClipIntro = new IplayerIntro(clipTemplate, isMessageClip);
                }

                if (isMessageClip)
                {
                    var mClip = clip as MessageClip;

                    // Message clips get two descriptors with the same identifier and data node:
                    // "items" and "=". Labels read the label list and all other resource types
                    // read the message list, with all items per slide and an empty template when
                    // data is missing.
                    ClipDataSourceInfo dataSourceItems = new ClipDataSourceInfo("items", clip.DataUniqueIdentifiers["items"],
                        mClip.ReadResourceType == MessageClip.MessageClipReadResourceType.Label ? "MessageLabelList._MessageLabel" : "MessageList._Message", "All", DataNotAvailableHandlingOption.ShowEmptyTemplate);
                    //set also the "=" data source
                    ClipDataSourceInfo dataSourceEqual = new ClipDataSourceInfo("=", clip.DataUniqueIdentifiers["items"],
                        mClip.ReadResourceType == MessageClip.MessageClipReadResourceType.Label ? "MessageLabelList._MessageLabel" : "MessageList._Message", "All", DataNotAvailableHandlingOption.ShowEmptyTemplate);
                    // Both descriptors are added, but only one optional flag follows them.
                    DataSources.Add(dataSourceItems);
                    DataSources.Add(dataSourceEqual);
                    IsDataSourcesOptional.Add(false);
                }
                else
                {
                    // Non-message clips with a template that declares no data sources get no data
                    // source descriptors at all, and that includes the fixed transport sources
                    // below.
                    if(clipTemplate.DataSources != null)
                    {
                        foreach (TemplateDataSourceLink dsLink in clipTemplate.DataSources)
                        {
                            // Defaults apply when no per-source setting matches: show the empty
                            // template and use no fallback file.
                            DataNotAvailableHandlingOption notAvailableOption = DataNotAvailableHandlingOption.ShowEmptyTemplate;
                            string dataNotAvailableFile = null;
                            // For external data clips, the not-available handling comes from the
                            // setting whose ModelDsName matches this link. If several match, the
                            // last one wins.
                            if (clip.ClipType == PlaylistClipType.ExternalData && (clip as ExternalDataClip).ExternalDataSettings != null)
                            {
                                foreach (ExternalDataSettings extData in (clip as ExternalDataClip).ExternalDataSettings)
                                {
                                    if (extData.ModelDsName == dsLink.ModelDsName)
                                    {
                                        notAvailableOption = extData.NAOption;
                                        dataNotAvailableFile = extData.DataNafile != null ? extData.DataNafile.RealFileName : null;
                                    }

                                }
                            }
                            else if (clip is IClipWithData)
                            {
                                // Other data-bearing clips use a single not-available option and
                                // file for every template data source.
                                notAvailableOption = (clip as IClipWithData).DataNotAvailableOption;
                                dataNotAvailableFile = (clip as IClipWithData).DataNotAvailableFile?.RealFileName;
                            }

                            // If the clip has no identifier for this data source name, TryGetValue
                            // leaves dataUniqueIdentifier null and the descriptor is still added.
                            clip.DataUniqueIdentifiers.TryGetValue(dsLink.ModelDsName, out var dataUniqueIdentifier);
                            // Items per slide becomes the link's count as text, for example 5
                            // gives "5", while null or 0 gives "ALL".
                            DataSources.Add(new ClipDataSourceInfo(dsLink.ModelDsName, dataUniqueIdentifier, dsLink.MainDataNode, dsLink.ItemsPerSlide.HasValue && dsLink.ItemsPerSlide != 0 ? dsLink.ItemsPerSlide.ToString() : "ALL", notAvailableOption, dataNotAvailableFile));
                            IsDataSourcesOptional.Add(dsLink.IsOptional);
                        }
                        // Transport clips append four fixed data sources after the template ones.
                        // They cover stops, trips, trip stops and messages, each read in full, and
                        // the data within each one is not optional.
                        if(clip.ClipType == PlaylistClipType.Transport)
                        {
                            TransportClip transportClip = clip as TransportClip;
                            if(transportClip != null)
                            {
                                // The stops source is the only one here that deactivates the clip
                                // when its data is missing; the other three show the empty
                                // template.
                                DataSources.Add(new ClipDataSourceInfo(TransportClipLinkedTemplate.TRANSPORT_STOPS_DATA_SOURCE_MODEL_NAME, transportClip.TransportStopsDataSource.UniqueIdentifier, "TransportStopItem", "All", DataNotAvailableHandlingOption.DeactivateClip));
                                IsDataSourcesOptional.Add(false);
                                DataSources.Add(new ClipDataSourceInfo(TransportClipLinkedTemplate.TRANSPORT_TRIPS_DATA_SOURCE_MODEL_NAME, transportClip.TransportTripsDataSource.UniqueIdentifier, "Trip", "All", DataNotAvailableHandlingOption.ShowEmptyTemplate));
                                IsDataSourcesOptional.Add(false);
                                DataSources.Add(new ClipDataSourceInfo(TransportClipLinkedTemplate.TRANSPORT_TRIPS_STOPS_DATA_SOURCE_MODEL_NAME, transportClip.TransportTripsStopsDataSource.UniqueIdentifier, "Stop", "All", DataNotAvailableHandlingOption.ShowEmptyTemplate));
                                IsDataSourcesOptional.Add(false);
                                DataSources.Add(new ClipDataSourceInfo(TransportClipLinkedTemplate.TRANSPORT_MESSAGES_DATA_SOURCE_MODEL_NAME, transportClip.TransportMessagesDataSource.UniqueIdentifier, "MessageList._Message", "All", DataNotAvailableHandlingOption.ShowEmptyTemplate));
                                IsDataSourcesOptional.Add(false);
                            }
                        }
                    }

                }
            }


            //Set clip definition / view content
            if (!string.IsNullOrEmpty(clipDefinition) && string.IsNullOrEmpty(clipDefinitionHtml))
            {
                //Generate elements for EVVAVIO Player from clip definition XML file
                jsonDefinition = XmlToJsonConverterUtil.XmlToJsonDefinitionConverter.Converter(XmlToJsonConverterUtil.XmlToJsonDefinitionConverter.InitialConvert(clipDefinition), ref rect, isMessageClip);
            }
            else if (!string.IsNullOrEmpty(clipDefinitionHtml))
            {
                //Load pre-defined clip HTML structure
                jsonDefinition.Add(new Dictionary<string, object>());
                (jsonDefinition[0] as Dictionary<string, object>).Add("Type", "html");
                (jsonDefinition[0] as Dictionary<string, object>).Add("Html", clipDefinitionHtml.Replace("evvavioCefsharpBridge", "evvavioCefsharpBridge_"+ this.Id.ToString()));
                (jsonDefinition[0] as Dictionary<string, object>).Add("Id", clipModelId);
                (jsonDefinition[0] as Dictionary<string, object>).Add("X", 0);
                (jsonDefinition[0] as Dictionary<string, object>).Add("Y", 0);
                (jsonDefinition[0] as Dictionary<string, object>).Add("Depth", 1);
                (jsonDefinition[0] as Dictionary<string, object>).Add("Load", true);

                //Load from the definition xml, but only to get the clip size and connected datasource.
                if (!string.IsNullOrEmpty(clipDefinition))
                {
                    Dictionary<string, object> xmlContent = XmlToJsonConverterUtil.XmlToJsonDefinitionConverter.InitialConvert(clipDefinition);
                    XmlToJsonConverterUtil.XmlToJsonDefinitionConverter.GetDataInfo(ref xmlContent, ref rect);
                }

                // The HTML layer is linked only to the first data source found in the definition,
                // and only when that entry's text form is non-empty.
                if (rect.DataSource.Count > 0 && !string.IsNullOrEmpty(rect.DataSource[0].ToString()))
                {
                    (jsonDefinition[0] as Dictionary<string, object>).Add("DataSource", rect.DataSource[0].DataSourceId);
                }
            }
            else
            {
                // With no template definition, the layout is a single layer chosen by clip type; a
                // type that matches none of these branches keeps an empty definition list, which
                // is not skipped.
                if (clip.ClipType == PlaylistClipType.Media)
                {
                    //add media layer by default...
                    jsonDefinition.Add(new Dictionary<string, object>());
                    (jsonDefinition[0] as Dictionary<string, object>).Add("Source", (clip as MediaClip).File.RealFileName);
                    (jsonDefinition[0] as Dictionary<string, object>).Add("Id", (clip as MediaClip).File.Id);
                    // A file counts as video when its type is Video or its name contains ".mp4";
                    // video and audio layers carry the length the file determines as TotalTime.
                    if ((clip as MediaClip).File.FileType == FileType.Video || (clip as MediaClip).File.Filename.IndexOf(".mp4") != -1)
                    {
                        (jsonDefinition[0] as Dictionary<string, object>).Add("TotalTime", (clip as MediaClip).PlayLengthDeterminedByFile);
                        (jsonDefinition[0] as Dictionary<string, object>).Add("Type", "video");
                    }
                    else if ((clip as MediaClip).File.FileType == FileType.Audio)
                    {
                        (jsonDefinition[0] as Dictionary<string, object>).Add("TotalTime", (clip as MediaClip).PlayLengthDeterminedByFile);
                        (jsonDefinition[0] as Dictionary<string, object>).Add("Type", "sound");

                    }
                    else if (((clip as MediaClip).File.FileType == FileType.Image) || ((clip as MediaClip).File.Filename.IndexOf(".mp4") == -1 && (clip as MediaClip).File.Filename.IndexOf(".pdf") == -1))
                    {
                        (jsonDefinition[0] as Dictionary<string, object>).Add("Size", "contain");
                        (jsonDefinition[0] as Dictionary<string, object>).Add("Type", "image");
                    }
                    else
                    {
                        (jsonDefinition[0] as Dictionary<string, object>).Add("Type", "pdf");
                        (jsonDefinition[0] as Dictionary<string, object>).Add("ViewType", (clip as MediaClip).PdfViewType == 1 ? "continuous" : "single");
                        (jsonDefinition[0] as Dictionary<string, object>).Add("StartPage", (clip as MediaClip).PdfStartPage);
                        (jsonDefinition[0] as Dictionary<string, object>).Add("AutoScale", (clip as MediaClip).PdfAutoScale);

                    }
                    (jsonDefinition[0] as Dictionary<string, object>).Add("X", 0);
                    (jsonDefinition[0] as Dictionary<string, object>).Add("Y", 0);
                    (jsonDefinition[0] as Dictionary<string, object>).Add("Depth", 1);
                    (jsonDefinition[0] as Dictionary<string, object>).Add("Load", true);

                }
                else if (clip.ClipType == PlaylistClipType.WebPage && clip is WebPageClip)
                {
                    // Web page clips show their URL as a "web" layer and also write the web
                    // validation settings into Config.
                    jsonDefinition.Add(new Dictionary<string, object>());
                    (jsonDefinition[0] as Dictionary<string, object>).Add("Source", (clip as WebPageClip).Url);
                    (jsonDefinition[0] as Dictionary<string, object>).Add("Id", (clip as WebPageClip).Id);
                    (jsonDefinition[0] as Dictionary<string, object>).Add("Type", "web");
                    (jsonDefinition[0] as Dictionary<string, object>).Add("X", 0);
                    (jsonDefinition[0] as Dictionary<string, object>).Add("Y", 0);
                    (jsonDefinition[0] as Dictionary<string, object>).Add("Depth", 1);
                    (jsonDefinition[0] as Dictionary<string, object>).Add("Load", true);
                    // web component has webcomponent configurations
                    AddWebComponentConfigurations(clip as WebPageClip);
                }
                else if (clip.ClipType == PlaylistClipType.InputSource && clip is InputSourceClip)
                {
                    // Input source layers use the custom input name for Custom inputs and the enum
                    // name otherwise.
                    jsonDefinition.Add(new Dictionary<string, object>());
                    (jsonDefinition[0] as Dictionary<string, object>).Add("Type", "inputSource");
                    (jsonDefinition[0] as Dictionary<string, object>).Add("Source", (clip as InputSourceClip).InputType == InputSourceType.Custom
                        ? (clip as InputSourceClip).CustomInputName : (clip as InputSourceClip).InputType.ToString());
                    (jsonDefinition[0] as Dictionary<string, object>).Add("Id", (clip as InputSourceClip).Id);
                    (jsonDefinition[0] as Dictionary<string, object>).Add("X", 0);
                    (jsonDefinition[0] as Dictionary<string, object>).Add("Y", 0);
                    (jsonDefinition[0] as Dictionary<string, object>).Add("Depth", 1);
                    (jsonDefinition[0] as Dictionary<string, object>).Add("Load", true);
                }
                else if (clip.ClipType == PlaylistClipType.LiveStream && clip is LiveStreamClip)
                {
                    // Live streams become a "sound" or "video" layer depending on IsAudio, and the
                    // stream type is passed on as its enum name.
                    jsonDefinition.Add(new Dictionary<string, object>());
                    (jsonDefinition[0] as Dictionary<string, object>).Add("Type", (clip as LiveStreamClip).IsAudio ? "sound" : "video");
                    (jsonDefinition[0] as Dictionary<string, object>).Add("Source", (clip as LiveStreamClip).Url);
                    (jsonDefinition[0] as Dictionary<string, object>).Add("LiveStreamType", (clip as LiveStreamClip).LiveStreamType.ToString());
                    (jsonDefinition[0] as Dictionary<string, object>).Add("X", 0);
                    (jsonDefinition[0] as Dictionary<string, object>).Add("Y", 0);
                    (jsonDefinition[0] as Dictionary<string, object>).Add("Depth", 1);
                    (jsonDefinition[0] as Dictionary<string, object>).Add("Load", true);
                }
                else if (clip.ClipType == PlaylistClipType.GoogleSlides && clip is GoogleClip)
                {
                    // Slides clips are shown through a "web" layer pointing at their URL, like web
                    // page clips but without web validation settings.
                    jsonDefinition.Add(new Dictionary<string, object>());
                    (jsonDefinition[0] as Dictionary<string, object>).Add("Source", (clip as GoogleClip).Url);
                    (jsonDefinition[0] as Dictionary<string, object>).Add("Id", (clip as GoogleClip).Id);
                    (jsonDefinition[0] as Dictionary<string, object>).Add("Type", "web");
                    (jsonDefinition[0] as Dictionary<string, object>).Add("X", 0);
                    (jsonDefinition[0] as Dictionary<string, object>).Add("Y", 0);
                    (jsonDefinition[0] as Dictionary<string, object>).Add("Depth", 1);
                    (jsonDefinition[0] as Dictionary<string, object>).Add("Load", true);
                }

            }

            // The layout takes its size from rect, so it is filled only when a definition XML was
            // parsed.
            Layout = new IplayerLayout(jsonDefinition, rect.Width, rect.Height);
            // The template's last update time is stored on the layout; it stays null when there is
            // no template.
            Layout.LastUpdate = lastUpdate;
            //Add layer configuration for each data source
            foreach (ClipDataSourceInfo dataSource in rect.DataSource)
            {
                // Definition data sources are matched to descriptors by DataSourceId, and only the
                // first match is updated. Their items per slide and sub indexes override the
                // values taken from the template link, and entries without a match are ignored.
                ClipDataSourceInfo iPlayerCDataSource = DataSources.FirstOrDefault(d => d.DataSourceId == dataSource.DataSourceId);
                if (iPlayerCDataSource != null)
                {
                    iPlayerCDataSource.ItemsPerSlide = dataSource.ItemsPerSlide;
                    iPlayerCDataSource.SubIndexes = dataSource.SubIndexes;
                }
            }

            //if clip is a playlist clip... Internally init it's own clips, issues etc
            if (clip.ClipType == PlaylistClipType.Playlist)
            {
                // The cast assumes a Playlist clip type is always a PlaylistClip.
                PlaylistClip childPlaylistClip = clip as PlaylistClip;
                string childPlaylistId = childPlaylistClip.PlaylistClipPlaylistId.ToString();
                IplayerPlaylist parentPlaylist = parent;
                bool validParentTree = true; //parent/child relationship is valid, no duplications detected. Used for protecting infinitive child relationships (child loop)
                // Walks from the owning playlist up through ParentPlaylist. Example: if playlist A
                // holds a clip that embeds A, the first step finds A's Id equal to the child Id
                // and stops, so no endless recursive construction starts.
                while (parentPlaylist != null)
                {
                    if (parentPlaylist.Id == childPlaylistId)
                    {
                        validParentTree = false;
                        // Clearing the definition is what marks this clip as skipped further down.
                        jsonDefinition = null;
                        break;
                    }
                    else
                    {
                        parentPlaylist = parentPlaylist.ParentPlaylist;
                    }
                }

                if (validParentTree)
                {
                    // The child playlist is built with the same parent that was passed to this
                    // clip, and it inherits the clip's single-slide setting.
                    Playlist = new IplayerPlaylist(childPlaylistClip.PlaylistClipPlaylist, parent);
                    Playlist.PlayAllInASingleSlide = childPlaylistClip.PlayAllInASingleSlide;
                }
            }

            // Skip follows only from whether a definition exists: a playlist cycle, or a converter
            // that returns null, gives true.
            if (jsonDefinition != null)
            {
                Skip = false;
            }
            else
            {
                Skip = true;
            }
        }

        /// <summary>
        /// Writes the web validation settings into Config as name/value entries, so it has to run
        /// after Config has been created.
        /// </summary>
        private void AddWebComponentConfigurations(IWebComponentSharedConfigurations webComponent)
        {
            // The flag is always written, but interval and timeout are added only when main
            // address validation is on.
            Config.Add(new List<object> { "MainAddressValidation", webComponent.MainAdressValidation });
            if (webComponent.MainAdressValidation)
            {
                Config.Add(new List<object> { "ValidationInterval", webComponent.ValidationInterval });
                Config.Add(new List<object> { "ValidationTimeout", webComponent.ValidationTimeout });
            }
            // The extra URLs flag is always written, while the URLs themselves are added only when
            // that validation is on and the text is non-empty.
            Config.Add(new List<object> { "ValidateExtraURLs", webComponent.ValidateExtraURLs });
            if (webComponent.ValidateExtraURLs && !string.IsNullOrEmpty(webComponent.ExtraUrls))
            {
                if (webComponent.ExtraUrls.GetType().Equals(typeof(List<object>)))
                {
                    Config.Add(new List<object> { "ExtraUrls", webComponent.ExtraUrls });
                }
                else
                {
                    // The URL text is wrapped in a one-element list, so consumers always get
                    // ExtraUrls as a list.
                    Config.Add(new List<object> { "ExtraUrls", new List<object> { webComponent.ExtraUrls } });
                }
            }
        }

        /// <summary>
        /// Builds a web component entry from a web frame component and its display template link.
        /// No data sources, paging settings or layout are set in this constructor; Config holds
        /// only the web validation entries.
        /// </summary>
        public IplayerClip(WebFrameComponent webComponent, DisplayTemplateLink modelLink) : base(webComponent, modelLink)
        {
            IsFullScreen = false;
            ShuffleData = false;
            DataSources = new List<ClipDataSourceInfo>();
            IsDataSourcesOptional = new List<bool>();
            MultiLanguage = new MultiLanguage();
            Skip = false;
            UnIndex = false;
            // Uses the fixed type name "webComponent" instead of a clip type enum name.
            Type = "webComponent";
            Config = new List<object>();
            AddWebComponentConfigurations(webComponent);
        }

        /// <summary>
        /// Builds a message clip from an urgent message configuration, with no dynamic or paging
        /// Config entries.
        /// </summary>
        public IplayerClip(UrgentMessageConfig urgentMessage) : base(urgentMessage)
        {
            // Reports itself as a Message clip, so the player treats urgent messages like message
            // clips.
            Type = PlaylistClipType.Message.ToString();
            UnIndex = false;
            Skip = false;
            MultiLanguage = new MultiLanguage();
            DataSources = new List<ClipDataSourceInfo>();
            IsDataSourcesOptional = new List<bool>();
            ShuffleData = false;
            IsFullScreen = false;
            DataInfo rect = new DataInfo();
            List<object> jsonDefinition = new List<object>();
            Config = new List<object>();

            TemplateDefinition UrgentMessageclipTemplate = urgentMessage.Template;
            string clipDefinition = null;
            string clipDefinitionHtml = null;
            string clipModelId = null;

            if (UrgentMessageclipTemplate != null)
            {
                clipDefinition = UrgentMessageclipTemplate.Definition;
                clipDefinitionHtml = UrgentMessageclipTemplate.DefinitionHtml;
                clipModelId = UrgentMessageclipTemplate.Id.ToString();
                if (UrgentMessageclipTemplate.IntroDefinition != null)
                {
                    // The intro is always built in message mode, because urgent messages are
                    // message content.
                    ClipIntro = new IplayerIntro(UrgentMessageclipTemplate, true);
                }

                //Set 1:1 of the data source..
                ClipDataSourceInfo dataSourceBaseItemTemplate = new ClipDataSourceInfo("items",
                    urgentMessage.UniqueIdentifier,
                    "MessageList._Message", "All", DataNotAvailableHandlingOption.ShowEmptyTemplate);
                // As for message clips, "items" and "=" both point at the urgent message
                // identifier and message list, with one optional flag after them.
                ClipDataSourceInfo dataSourceEqualTemplate = new ClipDataSourceInfo("=",
                    urgentMessage.UniqueIdentifier,
                    "MessageList._Message", "All", DataNotAvailableHandlingOption.ShowEmptyTemplate);
                DataSources.Add(dataSourceBaseItemTemplate);
                DataSources.Add(dataSourceEqualTemplate);
                IsDataSourcesOptional.Add(false);
            }

            //Set clip definition / view content
            if (!string.IsNullOrEmpty(clipDefinition))
            {
                //Generate elements for EVVAVIO Player from clip definition XML file
                jsonDefinition = XmlToJsonConverterUtil.XmlToJsonDefinitionConverter.Converter(XmlToJsonConverterUtil.XmlToJsonDefinitionConverter.InitialConvert(clipDefinition), ref rect, true);
            }

            // The HTML layer is appended after any XML-derived elements instead of replacing them.
            if (!string.IsNullOrEmpty(clipDefinitionHtml))
            {
                //Load pre-defined clip HTML structure
                Dictionary<string, object> newDefinition = new Dictionary<string, object>();
                newDefinition.Add("Type", "html");
                // The bridge suffix here uses the urgent message Id, not this instance's Id.
                newDefinition.Add("Html", clipDefinitionHtml.Replace("evvavioCefsharpBridge", "evvavioCefsharpBridge_" + urgentMessage.Id.ToString()));
                newDefinition.Add("Id", clipModelId);
                newDefinition.Add("X", 0);
                newDefinition.Add("Y", 0);
                newDefinition.Add("Depth", 1);
                newDefinition.Add("Load", true);
                jsonDefinition.Add(newDefinition);
            }

            // The layout size comes from rect, which has values only if the definition XML was
            // converted; this constructor sets no LastUpdate on the layout.
            Layout = new IplayerLayout(jsonDefinition, rect.Width, rect.Height);
        }
    }
}
