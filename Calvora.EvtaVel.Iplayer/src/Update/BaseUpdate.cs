/*
 * Collects the changes to push to a player into one JSON-serializable IplayerUpdate. Callers add
 * domain entities through the Add methods. Each one converts the entity into a player model
 * definition, wraps it in a typed update and removes any pending update with the same id and
 * entity type, so the last call per entity wins. Datasource and data provider changes are kept in
 * private lists, exposed read-only and deduplicated by equality. BaseIplayerEntityUpdate is the
 * polymorphic root, and its subclasses are resolved through a JSON discriminator and a cached
 * reflection scan.
 */
using Calvora.EvtaVel.Iplayer.Update.IplayerEntityUpdate;

using Newtonsoft.Json;
using NJsonSchema.NewtonsoftJson.Converters;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Iplayer.Update
{
    /// <summary>
    /// JsonInheritanceConverter writes a "discriminator" property naming the concrete type, so a
    /// list of base updates deserializes back into its subclasses. KnownType points data-contract
    /// serialization at GetAllUpdatesTypes for the same set.
    /// </summary>
    [JsonConverter(typeof(JsonInheritanceConverter), "discriminator")]
    [KnownType("GetAllUpdatesTypes")]
    public class BaseIplayerEntityUpdate
    {
        private static List<Type> _UpdatesTypes;

        public long Id { get; set; }
        /// <summary>
        /// Subclasses return the full name of the domain type they carry. IplayerUpdate matches on
        /// this string together with Id to find an earlier update for the same entity.
        /// </summary>
        public virtual string Type { get; }
        public virtual bool Deleted { get; set; }

        /// <summary>
        /// Scans only loaded assemblies whose full name contains "Calvora" and caches the result
        /// on the first call. An update subclass in an assembly loaded after that call is not
        /// found.
        /// </summary>
        public static IEnumerable<Type> GetAllUpdatesTypes()
        {
            if (_UpdatesTypes is null)
            {
                var updatesTypes = new List<Type>();
                foreach (var type in AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => a.FullName.IndexOf("Calvora") != -1).SelectMany(a => a.DefinedTypes))
                    if (typeof(BaseIplayerEntityUpdate).IsAssignableFrom(type))
                        updatesTypes.Add(type);
                _UpdatesTypes = updatesTypes;
            }
            return _UpdatesTypes;
        }
    }

    public class IplayerUpdate
    {
        /// <summary>
        /// These lists reach the JSON only through the read-only DatasourceChanges and
        /// DataprovidersChanges properties.
        /// </summary>
        [JsonIgnore]
        private List<PlayerData.Datasource> Datasources = new List<PlayerData.Datasource>();
        [JsonIgnore]
        private List<Data.DataProviderConfiguration> Dataproviders = new List<Data.DataProviderConfiguration>();

        public IEnumerable<PlayerData.Datasource> DatasourceChanges => Datasources;

        public IEnumerable<Data.DataProviderConfiguration> DataprovidersChanges => Dataproviders;

        /// <summary>
        /// Files, FileGroups and FontFamilies are not checked, so an update that carries only files
        /// still reports empty.
        /// </summary>
        public bool IsEmpty => Datasources.Count == 0 && Dataproviders.Count == 0 && EntitysUpdates.Count == 0 && !Refresh && !ReloadFonts;

        public List<Files.File> Files { get; set; } = new List<Files.File>();

        public List<Files.FileGroup> FileGroups { get; set; } = new List<Files.FileGroup>();

        public List<BaseIplayerEntityUpdate> EntitysUpdates { get; } = new List<BaseIplayerEntityUpdate>();

        public bool Refresh { get; set; }

        public bool ReloadFonts { get; set; }

        public List<Common.Fonts.FontFamily> FontFamilies { get; set; } = new List<Common.Fonts.FontFamily>();

        /// <summary>
        /// True when any entity update is pending. It is also true when some datasource has null
        /// data, data that is neither weather nor parking, or parking data whose status is
        /// Available. Example: a single weather datasource gives false, and adding a parking
        /// datasource that is not Available still gives false. One whose status is Available makes
        /// it true.
        /// </summary>
        public bool AllowRestart => EntitysUpdates.Any() || Datasources.Any(d => d.Data == null || (!(d.Data is Data.Weather.WeatherData) && (!(d.Data is Playlist.Clips.ParkingClipData) || ((Playlist.Clips.ParkingClipData)d.Data).DatasourceStatus == Data.DataSourceStatus.Available)));

        public string SerializeToJsonString()
        {
            return JsonConvert.SerializeObject(this);
        }

        public void AddDatasources(IEnumerable<PlayerData.Datasource> datasources)
        {
            foreach (var datasource in datasources)
            {
                AddDatasource(datasource);
            }
        }

        public void AddDataProviders(IEnumerable<Data.DataProviderConfiguration> dataProviders)
        {
            foreach (var dataProvider in dataProviders)
            {
                AddDataProvider(dataProvider);
            }
        }

        public void AddDatasource(PlayerData.Datasource datasource)
        {
            // IndexOf compares with the element type's Equals, so adding an equal datasource twice
            // keeps one entry. AddDataProvider works the same way for providers.
            if (Datasources.IndexOf(datasource) == -1)
            {
                Datasources.Add(datasource);
            }
        }

        public void AddDataProvider(Data.DataProviderConfiguration dataProvider)
        {
            if (Dataproviders.IndexOf(dataProvider) == -1)
            {
                Dataproviders.Add(dataProvider);
            }
        }

        /// <summary>
        /// Both enumerables are iterated, so neither may be null; two empty ones give an update
        /// whose IsEmpty is true.
        /// </summary>
        public static IplayerUpdate CreateUpdateWithDatasources((IEnumerable<PlayerData.Datasource> Item1, IEnumerable<Data.DataProviderConfiguration> Item2) changes)
        {
            var update = new IplayerUpdate();
            update.AddDatasources(changes.Item1);
            update.AddDataProviders(changes.Item2);
            return update;
        }

        public void AddClip(Playlist.Clips.Clip clip)
        {
            ModelDefinition.IplayerClip newModelDefinition;
            // A reference clip is sent as its target. If the target is not loaded but TargetClipId
            // is positive, a placeholder built from the reference is given that id and marked
            // inactive. If there is no target and no positive id, nothing is queued. Otherwise the
            // target's definition takes the reference's order and keeps the reference id in
            // OriginalId.
            if (clip.ClipType == Playlist.Clips.PlaylistClipType.ReferenceClip)
            {
                var clipToAdd = ((Playlist.Clips.ReferenceClip)clip).TargetClip;
                if (clipToAdd == null && ((Playlist.Clips.ReferenceClip)clip).TargetClipId > 0)
                {
                    newModelDefinition = new ModelDefinition.IplayerClip(clip, null);
                    newModelDefinition.Id = ((Playlist.Clips.ReferenceClip)clip).TargetClipId.ToString();
                    newModelDefinition.Active = false;
                }
                else if (clipToAdd is null)
                {
                    return;
                }
                else
                {
                    newModelDefinition = new ModelDefinition.IplayerClip(clipToAdd, null);
                    newModelDefinition.Order = clip.Order;
                    newModelDefinition.OriginalId = clip.Id.ToString();
                }
            }
            else
            {
                newModelDefinition = new ModelDefinition.IplayerClip(clip, null);
            }

            // The pending entry is keyed by the clip's own id, which for a reference clip is the
            // reference id and not the target id, so adding the same reference again replaces it.
            EntitysUpdates.RemoveAll(e => e.Id == clip.Id && e.Type == typeof(Playlist.Clips.Clip).FullName);

            EntitysUpdates.Add(new ClipUpdate
            {
                Definition = newModelDefinition,
                Id = clip.Id,
                PlaylistId = clip.PlaylistId,
                Position = clip.Order
            });
        }

        public void AddPlaylist(Playlist.PlaylistDefinition playlist)
        {
            var newModelDefinition = new ModelDefinition.IplayerPlaylist(playlist, null);

            EntitysUpdates.RemoveAll(e => e.Id == playlist.Id && e.Type == typeof(Playlist.PlaylistDefinition).FullName);

            EntitysUpdates.Add(new PlaylistUpdate()
            {
                Definition = newModelDefinition,
                Id = playlist.Id
            });
        }

        public void AddUrgentMessage(Data.Messages.UrgentMessageConfig urgentMessage)
        {
            // A deleted message is sent with a null definition and the Deleted flag set, so the
            // player can identify it only by id.
            var newModelDefinition = urgentMessage.Deleted ? null : new ModelDefinition.IplayerUrgentMessageConfig(urgentMessage);

            EntitysUpdates.RemoveAll(e => e.Id == urgentMessage.Id && e.Type == typeof(Data.Messages.UrgentMessageConfig).FullName);

            EntitysUpdates.Add(new UrgentMessageUpdate()
            {
                Definition = newModelDefinition,
                Id = urgentMessage.Id,
                Deleted = urgentMessage.Deleted
            });
        }

        public void AddDisplayLink(Display.DisplayTemplateLink displayLink)
        {

            // If the pending update's definition is newer than this link, the pending one is kept
            // and nothing changes. If it is equal or older, or its definition is null, it is
            // replaced. Example: pending at 10:05 and incoming at 10:00 means the call returns
            // early.
            var oldUpdate = EntitysUpdates.FirstOrDefault(e => e.Id == displayLink.Id && e.Type == typeof(Display.DisplayTemplateLink).FullName);
            if (oldUpdate is DisplayLinkUpdate dlu && dlu.Definition?.LastUpdate > displayLink.LastUpdate)
                return;

            // Without a template or template XML, an empty dictionary is passed on, so the screen
            // clip is built with no converted definition.
            Dictionary<string, object> xmlDictionary = displayLink.Template is not null && displayLink.Template.Definition is not null ? XmlToJsonConverterUtil.XmlToJsonDefinitionConverter.InitialConvert(displayLink.Template.Definition) : [];

            var newModelDefinition = new ModelDefinition.ScreenClip(displayLink, xmlDictionary);

            EntitysUpdates.RemoveAll(e => e.Id == displayLink.Id && e.Type == typeof(Display.DisplayTemplateLink).FullName);

            EntitysUpdates.Add(new DisplayLinkUpdate()
            {
                Definition = newModelDefinition,
                Id = displayLink.Id,
                Position = displayLink.Position
            });
        }

        public void AddDisplay(Display.DisplayDefinition display)
        {
            ScreenPlaylist newModelDefinition = new ScreenPlaylist(display);

            EntitysUpdates.RemoveAll(e => e.Id == display.Id && e.Type == typeof(Display.DisplayDefinition).FullName);

            EntitysUpdates.Add(new DisplayUpdate()
            {
                Definition = newModelDefinition,
                Id = display.Id
            });
        }
    }
}
