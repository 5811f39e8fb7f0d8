/*
 * Builds the object tree that describes a player screen from a display's template link and its
 * definition dictionary: a layout holds pages, pages hold zones, and each zone holds one playlist
 * of clips. The definition arrives as nested string-keyed dictionaries, where a repeated element
 * may be either a single dictionary or a List<object>, so many steps first turn a single
 * dictionary into a list. IplayerLayout converts the whole dictionary to free objects first, then
 * builds the page groups through HandlePageGroup, then builds a top-level page. The page
 * constructors remove the playlist and component entries they use from that shared dictionary, so
 * a web component already placed in a page group is gone by the time the top-level page is built.
 * Separate constructor chains build a one-page layout for an urgent message and a one-object
 * layout for a web frame.
 */
using Calvora.EvtaVel.Data.Messages;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Iplayer.XmlToJsonConverterUtil;
using Calvora.EvtaVel.Template;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace Calvora.EvtaVel.Iplayer.ModelDefinition  
{
    /// <summary>
    /// Base URLs and URL formats for styles, scripts, fonts and content. Every string defaults to
    /// empty and the per-instance map defaults to an empty dictionary, so none of them is null
    /// after the parameterless constructor.
    /// </summary>
    public class IplayerFilePath
    {
        public string ImmoFileBaseURL { get; set; } = "";

        //Url Base pour les fichier de css
        public string KendoCssPath { get; set; } = "";

        //Url Base pour les fichier javascript
        public string KendoScriptPath { get; set; } = "";

        //Url Base pour les fichier javascript
        public string ScriptPath { get; set; } = "";

        //Url Base pour les fichier de content meta (json, png, pdf, mp4 etc ..).
        public string ContentPath { get; set; } = "";

        /// <summary>
        /// Base URL per storage instance, keyed by the byte instance id; FileType.File gives the
        /// key 1 for file-system storage.
        /// </summary>
        public Dictionary<byte, string> FilesBaseUrlPerInstances { get; set; } = new Dictionary<byte, string>();

        public string FontsBaseUrl { get; set; } = "";

        public string EvtaVelLinkFormat { get; set; } = "";

        public string YoutubeEmbedUrlFormat { get; set; } = "";

        public IplayerFilePath()
        {
        }

        /// <summary>
        /// Stores baseUrls as given rather than copying it, so later changes to the caller's
        /// dictionary show through FilesBaseUrlPerInstances. The last three parameters are optional
        /// and fall back to the same empty string the property initialisers use.
        /// </summary>
        public IplayerFilePath(Dictionary<byte, string> baseUrls, string immoUrl, string kendoCss, string kendoScript,
                               string scriptPath, string contentPath, string fontsBaseUrl = "", string evtaVelLinkFormat = "",
                               string youtubeEmbedUrlFormat = "")
        {
            FilesBaseUrlPerInstances = baseUrls;
            ImmoFileBaseURL = immoUrl;
            KendoCssPath = kendoCss;
            KendoScriptPath = kendoScript;
            ScriptPath = scriptPath;
            ContentPath = contentPath;
            FontsBaseUrl = fontsBaseUrl;
            EvtaVelLinkFormat = evtaVelLinkFormat;
            YoutubeEmbedUrlFormat = youtubeEmbedUrlFormat;
        }

        /// <summary>
        /// Keys of FilesBaseUrlPerInstances: File is the storage instance of files kept in a
        /// file-system store, whose containers all have instance id 1.
        /// </summary>
        public enum FileType : byte
        {
            File = 1
        }
    }


    /// <summary>
    /// Intro shown before a screen's content: its duration, its transition length and type, and the
    /// intro's objects converted from the template's intro definition.
    /// </summary>
    public class IplayerIntro
    {
        //Intro de l'écran
        public int Duration { get; set; }
        public decimal Length { get; set; }
        public Playlist.Transitions.TransitionType Type { get; set; }
        public List<object> Objects { get; set; }
        public IplayerIntro()
        {
            Duration = 0;
            Length = 0;
            Type = Playlist.Transitions.TransitionType.None;
            Objects = null;
        }

        /// <summary>
        /// Copies the intro timing from the template. When an intro definition exists, it turns it
        /// into player objects in two steps: InitialConvert parses the definition into a
        /// dictionary, then Converter maps that dictionary to objects, with isMessageClip passed
        /// through. The DataInfo that Converter fills through ref is not kept. Without an intro
        /// definition, Objects stays null, as in the parameterless constructor, so readers must
        /// allow for null.
        /// </summary>
        public IplayerIntro(TemplateDefinition template, bool isMessageClip)
        {
            Duration = template.IntroDuration;
            Length = template.IntroTransitionLength;
            Type = template.IntroTransitionType;
            if (template.IntroDefinition != null)
            {
                DataInfo data = new DataInfo();
                Dictionary<string, object> definition = XmlToJsonDefinitionConverter.InitialConvert(template.IntroDefinition);
                Objects = XmlToJsonDefinitionConverter.Converter(definition, ref data, isMessageClip);
            }
            else
            {
                Objects = null;
            }
        }
    }
    /// <summary>
    /// Root of a screen description: pixel size, a list of pages, and free objects drawn outside
    /// any page. None of these constructors sets LastUpdate.
    /// </summary>
    public class IplayerLayout
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public List<IplayerPage> Pages { get; set; }
        public List<object> Objects { get; set; }
        public DateTimeOffset? LastUpdate { get; set; }

        public IplayerLayout()
        {
            Pages = new List<IplayerPage>();
            Objects = new List<object>();
        }

        /// <summary>
        /// Order matters here. Objects is converted from transitionXmlDictionary before anything
        /// else reads it, because HandlePageGroup and the IplayerPage constructor then edit that
        /// same dictionary. They turn a single Playlist entry into a list, remove matched Playlist
        /// entries, and remove the web components they place from Definition/Components. Page
        /// groups are built first, so any web component a group claims is gone when the top-level
        /// page looks for leftover components.
        /// </summary>
        public IplayerLayout(Display.DisplayTemplateLink templateLink, Dictionary<string, object> transitionXmlDictionary)
        {
            DataInfo dataInfo = new DataInfo();
            Objects = XmlToJsonDefinitionConverter.Converter(transitionXmlDictionary, ref dataInfo, false);

            Width = templateLink.Template.Width;
            Height = templateLink.Template.Height;

            Pages = IplayerPage.HandlePageGroup(templateLink, transitionXmlDictionary);
            // A top-level page is only attempted when the definition lists playlists or the
            // template link has components or playlists; otherwise the layout holds only page
            // groups and free objects.
            if (transitionXmlDictionary.ContainsKey("Playlist") || templateLink.Components.Count > 0 || templateLink.Playlists.Count > 0)
            {
                IplayerPage page = new IplayerPage(templateLink, transitionXmlDictionary);

                if (page.Zones.Count > 0) // Only add when there's content to display
                {
                    Pages.Add(page);
                }
            }
        }

        /// <summary>
        /// Urgent message layout: no free objects, the template's size, and exactly one page
        /// holding one full-screen zone.
        /// </summary>
        public IplayerLayout(UrgentMessageConfig urgentMessage)
        {
            Objects = new List<object>();
            Width = urgentMessage.Template.Width;
            Height = urgentMessage.Template.Height;
            Pages = new List<IplayerPage>();
            Pages.Add(new IplayerPage(urgentMessage));
        }

        /// <summary>
        /// Width and Height stay 0 here, unlike in the overload below. IplayerPageElement uses this
        /// constructor to wrap a page's converted objects.
        /// </summary>
        public IplayerLayout(List<object> objects)
        {
            Objects = objects;
            Pages = new List<IplayerPage>();
        }

        public IplayerLayout(List<object> objects, int width, int height)
        {
            Objects = objects;
            Width = width;
            Height = height;
            Pages = new List<IplayerPage>();
        }

        /// <summary>
        /// Wraps a web frame as a single free object of type web at 0,0 with depth 1 and Load set.
        /// The layout is sized from the template component, truncated to int, and has no pages.
        /// </summary>
        public IplayerLayout(Components.WebFrameComponent webComponent)
        {
            var objects = new List<object>();
            objects.Add(new Dictionary<string, object>());
            (objects[0] as Dictionary<string, object>).Add("Source", webComponent.Url);
            (objects[0] as Dictionary<string, object>).Add("Id", webComponent.ComponentId);
            (objects[0] as Dictionary<string, object>).Add("Type", "web");
            (objects[0] as Dictionary<string, object>).Add("X", 0);
            (objects[0] as Dictionary<string, object>).Add("Y", 0);
            (objects[0] as Dictionary<string, object>).Add("Depth", 1);
            (objects[0] as Dictionary<string, object>).Add("Load", true);

            Width = (int)webComponent.TemplateComponent.Width;
            Height = (int)webComponent.TemplateComponent.Height;
            Objects = objects;
            Pages = new List<IplayerPage>();
        }
    }

    /// <summary>
    /// One page of a layout: the template's top-level page, a page from a Pages group, or an
    /// urgent-message page. It owns zones (the playlists and web components placed on it), elements
    /// (its own converted objects) and nested pages from inner Pages groups.
    /// </summary>
    public class IplayerPage
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Height { get; set; }
        public int Width { get; set; }
        public bool Visible { get; set; }
        public bool Default { get; set; }
        public string Id { get; set; }
        /// <summary>
        /// Id of the Pages group this page came from; only the page-group constructor sets it.
        /// </summary>
        public string PagesGroupes { get; set; }


        /// <summary>
        /// Null unless the page entry carries a Depth value.
        /// </summary>
        public int? Depth { get; set; }
        public List<IplayerPageElement> Elements { get; set; }
        public List<IplayerZone> Zones { get; set; }
        public List<IplayerPage> Pages { get; set; }

        public IplayerPage()
        {
            Elements = new List<IplayerPageElement>();
            Zones = new List<IplayerZone>();
            Pages = new List<IplayerPage>();
        }

        /// <summary>
        /// Top-level page of the template, always visible at 0,0 and carrying the template id. For
        /// each playlist on the template link, it looks for a definition Playlist entry whose Id
        /// equals the playlist component's name and makes a zone at that entry's Depth. A template
        /// playlist without a matching entry gets no zone.
        /// </summary>
        public IplayerPage(Display.DisplayTemplateLink templateLink, Dictionary<string, object> transitionXmlDictionary)
        {
            Id = templateLink.Template.Id.ToString();
            Visible = true;
            X = 0;
            Y = 0;
            Pages = new List<IplayerPage>();
            Elements = new List<IplayerPageElement>();
            Zones = new List<IplayerZone>();
            foreach (DisplayTemplateLinkPlaylist displayTemplateLink in templateLink.Playlists)
            {
                if (transitionXmlDictionary.ContainsKey("Playlist"))
                {
                    // A single Playlist entry arrives as a dictionary. It is replaced in the
                    // shared dictionary by a one-item list, so the matching loop below and later
                    // passes can always treat it as a list.
                    if (!transitionXmlDictionary["Playlist"].GetType().Equals(typeof(List<object>)))
                    {
                        Dictionary<string, object> pageDic = transitionXmlDictionary["Playlist"] as Dictionary<string, object>;
                        transitionXmlDictionary["Playlist"] = new List<object>();
                        (transitionXmlDictionary["Playlist"] as List<object>).Add(pageDic);
                    }
                    foreach (Dictionary<string, object> pageDic in (transitionXmlDictionary["Playlist"] as List<object>))
                    {
                        // The matched entry is removed so it cannot pair with a later template
                        // playlist of the same name, and the break right after the removal ends
                        // the enumeration before the changed list is read again. Example: entries
                        // A and B with template playlists B then A give zone B, then zone A, and
                        // leave an empty list.
                        if (pageDic["Id"].ToString() == displayTemplateLink.TemplateComponent.Name)
                        {
                            Zones.Add(new IplayerZone(displayTemplateLink, (int)pageDic["Depth"]));
                            (transitionXmlDictionary["Playlist"] as List<object>).Remove(pageDic);
                            break;
                        }
                    }
                }
            }
            // Web components still listed under Definition/Components/Component, after the page
            // groups have taken theirs, are placed on this page. Each check guards the cast in the
            // next one, and the whole chain needs Definition and Components to be dictionaries
            // whenever they are present.
            if ((transitionXmlDictionary.ContainsKey("Definition")) && ((Dictionary<string, object>)(transitionXmlDictionary["Definition"])).ContainsKey("Components")
                && (((Dictionary<string, object>)((Dictionary<string, object>)(transitionXmlDictionary["Definition"]))["Components"]) != null) && ((Dictionary<string, object>)((Dictionary<string, object>)(transitionXmlDictionary["Definition"]))["Components"]).ContainsKey("Component"))
            {
                Dictionary<string, object> compDic = (Dictionary<string, object>)((Dictionary<string, object>)(transitionXmlDictionary["Definition"]))["Components"];

                // Here the list of entries read and the list pruned are the same Component entry
                // of compDic, which is why CreateWebComponentZone iterates over a copy.
                CreateWebComponentZone("Component", compDic, templateLink, transitionXmlDictionary);
            }

        }

        /// <summary>
        /// Urgent-message page: visible, at 0,0, carrying the template id, with one zone for the
        /// message and no elements or nested pages.
        /// </summary>
        public IplayerPage(UrgentMessageConfig urgentMessage)
        {
            Id = urgentMessage.Template.Id.ToString();
            Visible = true;
            X = 0;
            Y = 0;
            Pages = new List<IplayerPage>();
            Elements = new List<IplayerPageElement>();
            Zones = new List<IplayerZone>();
            Zones.Add(new IplayerZone(urgentMessage));
        }

        /// <summary>
        /// Page built from one Page entry inside a Pages group: position and size come from the
        /// group, while id, depth and visibility come from the page. Only a page whose entry says
        /// Visible true becomes the default; a missing Visible means hidden. Nested Pages groups
        /// are built recursively, playlist zones are matched by component name, web components are
        /// matched by Id, and the page's own content becomes one element.
        /// </summary>
        public IplayerPage(Display.DisplayTemplateLink templateLink, Dictionary<string, object> pages, Dictionary<string, object> page, Dictionary<string, object> xmlDicoPages)
        {
            PagesGroupes = pages["Id"].ToString();
            // These casts unbox, so the values must be stored as boxed int. A missing key throws
            // KeyNotFoundException, and any other boxed type throws InvalidCastException.
            Width = (int)pages["Width"];
            Height = (int)pages["Height"];
            X = (int)pages["X"];
            Y = (int)pages["Y"];
            Id = page["Id"].ToString();
            if (page.ContainsKey("Depth"))
            {
                Depth = (int)page["Depth"];
            }
            if (page.ContainsKey("Visible"))
            {
                Visible = (bool)page["Visible"];
            }
            else
            {
                Visible = false;
            }
            if (Visible)
            {
                Default = true;
            }
            // The page dictionary is read again as a container of further Pages groups, so groups
            // can nest inside pages.
            Pages = IplayerPage.HandlePageGroup(templateLink, page);

            Zones = new List<IplayerZone>();
            if (page.ContainsKey("Playlist"))
            {
                // Unlike on the top-level page, entries are not removed here, and the template
                // loop does not stop at the first match. So two template playlists with the same
                // name each get a zone for one entry.
                if (page["Playlist"].GetType().Equals(typeof(List<object>)))
                {
                    foreach (Dictionary<string, object> pageDic in (page["Playlist"] as List<object>))
                    {
                        foreach (DisplayTemplateLinkPlaylist displayTemplateLink in templateLink.Playlists)
                        {
                            if (displayTemplateLink.TemplateComponent.Name == pageDic["Id"].ToString())
                            {
                                Zones.Add(new IplayerZone(displayTemplateLink, (int)pageDic["Depth"]));
                            }
                        }
                    }
                }
                else
                {
                    Dictionary<string, object> pageDic = page["Playlist"] as Dictionary<string, object>;
                    foreach (DisplayTemplateLinkPlaylist displayTemplateLink in templateLink.Playlists)
                    {
                        if (displayTemplateLink.TemplateComponent.Name == pageDic["Id"].ToString())
                        {
                            Zones.Add(new IplayerZone(displayTemplateLink, (int)pageDic["Depth"]));
                        }
                    }
                }
            }
            // Page-level web components are listed under WebComponent, not Component. Any placed
            // here are also removed from the Definition/Components of xmlDicoPages, the dictionary
            // this page's group was read from.
            CreateWebComponentZone("WebComponent", page, templateLink, xmlDicoPages);

            Elements = new List<IplayerPageElement>();

            // Elements always holds exactly one entry: the page dictionary converted as a whole
            // into a layout of free objects.
            Elements.Add(new IplayerPageElement(page));
        }

        /// <summary>
        /// Page for a Pages group that has no Page children: the group itself becomes a visible
        /// default page, using the group's id, position and size.
        /// </summary>
        public IplayerPage(Dictionary<string, object> pages)
        {
            Id = pages["Id"].ToString();
            Width = (int)pages["Width"];
            Height = (int)pages["Height"];
            X = (int)pages["X"];
            Y = (int)pages["Y"];
            Visible = true;
            Default = true;
            Pages = new List<IplayerPage>();
        }

        /// <summary>
        /// Returns one IplayerPage per Page entry in each Pages group, plus one for each group that
        /// has no Page entries; the list is empty when Pages is missing or null. Pages and Page may
        /// each be a single dictionary or a list. Example: a list of two groups, the first with
        /// three Page entries and the second with none, gives four pages, and the first three share
        /// the first group's position and size.
        /// </summary>
        public static List<IplayerPage> HandlePageGroup(Display.DisplayTemplateLink templateLink, Dictionary<string, object> xmlDicoPages)
        {
            List<IplayerPage> pages = new List<IplayerPage>();

            if ((xmlDicoPages.ContainsKey("Pages")) && (xmlDicoPages["Pages"] != null))
            {
                if (xmlDicoPages["Pages"].GetType().Equals(typeof(List<object>)))
                {
                    for (int i = 0; i < (xmlDicoPages["Pages"] as List<object>).Count; i++)
                    {
                        Dictionary<string, object> pagesDic = (xmlDicoPages["Pages"] as List<object>)[i] as Dictionary<string, object>;
                        if (pagesDic.ContainsKey("Page"))
                        {

                            if (pagesDic["Page"].GetType().Equals(typeof(List<object>)))
                            {
                                foreach (Dictionary<string, object> pageDic in (pagesDic["Page"] as List<object>))
                                {
                                    pages.Add(new IplayerPage(templateLink, pagesDic, pageDic, xmlDicoPages));
                                }
                            }
                            else
                            {
                                Dictionary<string, object> pageDic = (pagesDic["Page"] as Dictionary<string, object>);
                                pages.Add(new IplayerPage(templateLink, pagesDic, pageDic, xmlDicoPages));
                            }

                        }
                        else
                        {
                            pages.Add(new IplayerPage(pagesDic));
                        }
                    }
                }
                else
                {
                    Dictionary<string, object> pagesDic = xmlDicoPages["Pages"] as Dictionary<string, object>;
                    if (pagesDic.ContainsKey("Page"))
                    {
                        if (pagesDic["Page"].GetType().Equals(typeof(List<object>)))
                        {
                            foreach (Dictionary<string, object> pageDic in (pagesDic["Page"] as List<object>))
                            {
                                pages.Add(new IplayerPage(templateLink, pagesDic, pageDic, xmlDicoPages));
                            }
                        }
                        else
                        {
                            Dictionary<string, object> pageDic = (pagesDic["Page"] as Dictionary<string, object>);
                            pages.Add(new IplayerPage(templateLink, pagesDic, pageDic, xmlDicoPages));
                        }
                    }
                    else
                    {
                        pages.Add(new IplayerPage(pagesDic));
                    }
                }
            }
            return pages;
        }

        /// <summary>
        /// Adds a zone for each entry under key whose Id matches the name of a template component
        /// of type WebComponent, at the entry's Depth or at 0. For each entry with an Id, the first
        /// component with the same Id is then removed from xmlDicoPages'
        /// Definition/Components/Component list, whether or not a template component matched. Does
        /// nothing when key is absent.
        /// </summary>
        private void CreateWebComponentZone(string key, Dictionary<string, object> pageXmlDico, Display.DisplayTemplateLink templateLink, Dictionary<string, object> xmlDicoPages)
        {
            if (!pageXmlDico.ContainsKey(key))
            {
                return;
            }
            List<object> pageComponents;
            // A single entry is wrapped in a new one-item list so that one loop handles both
            // shapes.
            if (!pageXmlDico[key].GetType().Equals(typeof(List<object>)))
            {
                List<object> componentDics = new List<object>();
                componentDics.Add(pageXmlDico[key]);
                pageComponents = componentDics;
            }
            else
            {
                pageComponents = pageXmlDico[key] as List<object>;
            }
            // Iterates over a copy: when key is Component and pageXmlDico is the Components
            // dictionary, pageComponents can be the very list pruned below, and enumerating it
            // directly would throw after the first removal.
            foreach (Dictionary<string, object> pageCompDic in pageComponents.ToList())
            {
                // Only the first matching template component gets a zone for this entry.
                foreach (Components.TemplateComponentConfiguration templateComp in templateLink.Components)
                {
                    if (templateComp.ComponentType == Components.TemplateComponentTypes.WebComponent 
                        && pageCompDic.ContainsKey("Id") && templateComp.TemplateComponent.Name == pageCompDic["Id"].ToString())
                    {
                        int depth = 0;
                        if (pageCompDic.ContainsKey("Depth"))
                        {
                            depth = (int)pageCompDic["Depth"];
                        }
                        Zones.Add(new IplayerZone(templateComp as Components.WebFrameComponent, templateLink, depth));
                        break;
                    }
                }

                if ((xmlDicoPages.ContainsKey("Definition")) && ((Dictionary<string, object>)(xmlDicoPages["Definition"])).ContainsKey("Components")
                    && (((Dictionary<string, object>)((Dictionary<string, object>)(xmlDicoPages["Definition"]))["Components"]) != null) && ((Dictionary<string, object>)((Dictionary<string, object>)(xmlDicoPages["Definition"]))["Components"]).ContainsKey("Component"))
                {
                    Dictionary<string, object> compDic = (Dictionary<string, object>)((Dictionary<string, object>)(xmlDicoPages["Definition"]))["Components"];
                    if (!compDic["Component"].GetType().Equals(typeof(List<object>)))
                    {
                        // Normalised in place, so later calls on the same dictionary find a list.
                        compDic["Component"] = new List<object> { compDic["Component"] };

                    }
                    List<object> components = compDic["Component"] as List<object>;
                    for (int i = 0; i < components.Count; i++)
                    {
                        Dictionary<string, object> componentDic = components[i] as Dictionary<string, object>;
                        if (pageCompDic.ContainsKey("Id") && componentDic.ContainsKey("Id") && componentDic["Id"].ToString() == pageCompDic["Id"].ToString())
                        {
                            // Only the first component with this Id is removed.
                            components.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Holds one page's own definition as a layout whose free objects are the converted page
    /// dictionary, with no pages and a size of 0.
    /// </summary>
    public class IplayerPageElement
    {
        public IplayerLayout Layout { get; set; }

        public IplayerPageElement()
        {
            Layout = new IplayerLayout();
        }

        public IplayerPageElement(Dictionary<string, object> page)
        {
            DataInfo data = new DataInfo();
            var layoutObject = XmlToJsonDefinitionConverter.Converter(page, ref data, false);

            Layout = new IplayerLayout(layoutObject);
        }
    }

    /// <summary>
    /// Playlist sent to the player for one zone, holding its transition, clips and analytics
    /// settings. The constructors cover a stored playlist definition (Type 1), a web component
    /// (Type 2) and an urgent message (Type 1).
    /// </summary>
    public class IplayerPlaylist
    {
        public string Id { get; set; }

        public int Type { get; set; }

        public Transition Transition { get; set; }

        public List<IplayerClip> Elements { get; set; }

        public bool SendAnalytics { get; set; }

        public string ControlServerUrl { get; set; }
        public string Name { get; set; }

        public DateTimeOffset LastUpdate { get; set; }

        // Option pour mettre tous les clips dans un seul slide iplayer, sauf s'ils ont des heures de diffusion ou des validity dates.
        public bool PlayAllInASingleSlide { get; set; }

        /// <summary>
        /// Left out of JSON and read-only, so only a constructor can set it. It is null for a
        /// playlist built without a parent, as the zones build them.
        /// </summary>
        [JsonIgnore]
        internal IplayerPlaylist ParentPlaylist { get; }

        public IplayerPlaylist()
        {
            Transition = new Transition();
            Elements = new List<IplayerClip>();
        }

        /// <summary>
        /// Turns each stored clip into an IplayerClip, passing this playlist as its parent while
        /// Elements is still being filled. A reference clip is resolved to its target: a resolved
        /// target is added with the reference's Order and the reference id in OriginalId. An
        /// unresolved target with a positive TargetClipId becomes an inactive clip, and one with an
        /// id of 0 or less is dropped. Media clips without a file and playlist clips without a
        /// playlist are also dropped.
        /// </summary>
        public IplayerPlaylist(Playlist.PlaylistDefinition playlist, IplayerPlaylist parentPlaylist = null)
        {
            Id = playlist.Id.ToString();
            Type = 1;
            Transition = new Transition(playlist.TransitionType, playlist.TransitionLength);
            SendAnalytics = playlist.UseAnalytics;
            ControlServerUrl = playlist.ControlServerUrl;
            Elements = new List<IplayerClip>();
            Name = playlist.Name;
            LastUpdate = playlist.LastUpdate;
            // Playlists built here always start with PlayAllInASingleSlide on, while the
            // parameterless constructor leaves it false.
            PlayAllInASingleSlide = true;

            ParentPlaylist = parentPlaylist;
            foreach (Playlist.Clips.Clip element in playlist.Clips)
            {
                Playlist.Clips.Clip actualClip = element;
                if (actualClip.ClipType == Playlist.Clips.PlaylistClipType.ReferenceClip)
                {
                    Playlist.Clips.Clip target = (actualClip as Playlist.Clips.ReferenceClip).TargetClip;
                    if (target == null && (element as Playlist.Clips.ReferenceClip).TargetClipId > 0)
                    {
                        // Id is overwritten with the target id after construction, so the inactive
                        // clip is identified by what it points to, and the reference's own id goes
                        // in OriginalId.
                        IplayerClip inactiveClip = new IplayerClip(actualClip, this) { Active = false };
                        inactiveClip.Id = (element as Playlist.Clips.ReferenceClip).TargetClipId.ToString();
                        inactiveClip.OriginalId = element.Id.ToString();
                        Elements.Add(inactiveClip);
                    } else if (target != null)
                    {
                        IplayerClip refClip = new IplayerClip(target, this) { Order = actualClip.Order };
                        refClip.OriginalId = actualClip.Id.ToString();
                        Elements.Add(refClip);
                    }
                }
                // Don't add offline media clip when there's no file associated
                else if (actualClip.ClipType != Playlist.Clips.PlaylistClipType.Media ||
                     (actualClip as Playlist.Clips.MediaClip).File != null)
                {
                    // Don't add playlistClip that don't have a playlist
                    if (actualClip.ClipType != Playlist.Clips.PlaylistClipType.Playlist || (actualClip as Playlist.Clips.PlaylistClip).PlaylistClipPlaylist != null)
                    {
                        Elements.Add(new IplayerClip(actualClip, this));
                    }
                }
            }
        }

        /// <summary>
        /// Playlist for a web component zone: the web clip first, then, when a file is linked, an
        /// offline media clip built from that file. The offline clip never ends, has Priority -1
        /// and Order 2, and takes the model link's validity dates with ClipId set to the component
        /// id. Its id becomes WebOfflineFile_ followed by the component id.
        /// </summary>
        public IplayerPlaylist(Components.WebFrameComponent webComponent, DisplayTemplateLink modelLink)
        {
            Type = 2;
            Id = webComponent.ComponentId + "_mockPlaylist";
            Transition = new Transition(Playlist.Transitions.TransitionType.None, 0);
            Elements = new List<IplayerClip>();
            Elements.Add(new IplayerClip(webComponent, modelLink));
            if (webComponent.LinkedFile != null)
            {
                var linkedFileClip = new Playlist.Clips.MediaClip()
                {
                    DoesNotEnd = true,
                    FileId = webComponent.LinkedFileId,
                    File = webComponent.LinkedFile,
                    Id = webComponent.Id,
                    Priority = -1,
                    Order = 2,
                    LastUpdate = webComponent.LastUpdate,
                    CreationDate = webComponent.CreationDate,
                    ValidityDates = modelLink.ValidityDates.Select(d => new Playlist.Clips.ClipDates() { ClipId = webComponent.Id, StartDate = d.StartDate, EndDate = d.EndDate }).ToList(),
                };
                var offlineFileClip = new IplayerClip(linkedFileClip, this);
                offlineFileClip.Id = $"WebOfflineFile_{webComponent.Id}";
                Elements.Add(offlineFileClip);
            }
            LastUpdate = webComponent.LastUpdate;

        }

        /// <summary>
        /// Single-clip playlist for an urgent message, with no transition. Its id is the message id
        /// with _playlist appended, while the zone uses _zone, so each layer gets a different id.
        /// </summary>
        public IplayerPlaylist(UrgentMessageConfig urgentMessage)
        {
            Id = urgentMessage.Id.ToString() + "_playlist";
            Type = 1;
            Transition = new Transition(Playlist.Transitions.TransitionType.None, 0);
            Elements = new List<IplayerClip>();
            Elements.Add(new IplayerClip(urgentMessage));
            LastUpdate = urgentMessage.LastUpdate;
        }
    }

    /// <summary>
    /// Rectangle on a page, with a depth, that plays one IplayerPlaylist.
    /// </summary>
    public class IplayerZone
    {
        public string Id { get; set; }
        public long X { get; set; }
        public long Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int Depth { get; set; }
        public IplayerPlaylist Content { get; set; }

        public IplayerZone()
        {
            Content = new IplayerPlaylist();
        }

        /// <summary>
        /// Position comes from the template component. A width or height that truncates to 0 or
        /// less falls back to the playlist's preferred size. Example: a component width of 0 with a
        /// preferred width of 640 gives 640, and a component width of 800 gives 800. The playlist
        /// is built without a parent.
        /// </summary>
        public IplayerZone(DisplayTemplateLinkPlaylist playlist, int depth)
        {
            Id = playlist.TemplateComponent.Id.ToString();
            X = playlist.TemplateComponent.X;
            Y = playlist.TemplateComponent.Y;
            Width = ((int)playlist.TemplateComponent.Width) > 0 ? (int)playlist.TemplateComponent.Width : playlist.Playlist.PreferredWidth;
            Height = ((int)playlist.TemplateComponent.Height) > 0 ? (int)playlist.TemplateComponent.Height : playlist.Playlist.PreferredHeight;
            Depth = depth;

            Content = new IplayerPlaylist(playlist.Playlist);
        }

        /// <summary>
        /// Web component zone: its size comes from the template component truncated to int, with no
        /// fallback, and its content is the web component playlist.
        /// </summary>
        public IplayerZone(Components.WebFrameComponent webComponent, DisplayTemplateLink modelLink, int depth)
        {
            Id = webComponent.ComponentId;
            X = webComponent.TemplateComponent.X;
            Y = webComponent.TemplateComponent.Y;
            Width = (int)webComponent.TemplateComponent.Width;
            Height = (int)webComponent.TemplateComponent.Height;
            Depth = depth;
            Content = new IplayerPlaylist(webComponent, modelLink);
        }

        /// <summary>
        /// Full-screen zone at 0,0 and depth 0, sized to the urgent message's template.
        /// </summary>
        public IplayerZone(UrgentMessageConfig urgentMessage)
        {
            Id = urgentMessage.Id.ToString() + "_zone";
            X = 0;
            Y = 0;
            Width = urgentMessage.Template.Width;
            Height = urgentMessage.Template.Height;
            Depth = 0;
            Content = new IplayerPlaylist(urgentMessage);
        }
    }
}
