// Stands in for the central server's back office: on first start, loads data/seed.json through the
// business layer services (the entities an operator would create, files and fonts included).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Fonts;
using Calvora.DAL.RealEstate.Entities;
using IxraNix = Calvora.DAL.Entities.IxraNix;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.BusinessLayer.Data.Messages;
using Calvora.EvtaVel.BusinessLayer.Files;
using Calvora.EvtaVel.BusinessLayer.Fonts;
using Calvora.EvtaVel.BusinessLayer.Players;
using Calvora.EvtaVel.BusinessLayer.RealEstate;
using Calvora.EvtaVel.BusinessLayer.Playlists;
using Calvora.EvtaVel.BusinessLayer.Schedule;
using Calvora.EvtaVel.BusinessLayer.Templates;
using Calvora.EvtaVel.Data.Messages;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Products;
using Calvora.EvtaVel.Products.Player;
using Calvora.EvtaVel.Template;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;

namespace CentralServer
{
    /// <summary>
    /// seed.json is a list of steps run in order. A step saves one entity ("Save": the model's type
    /// name, "Entity": its fields), uploads a file ("Upload": a path under the data folder,
    /// "DataGroupId") or a font ("Font": a path), loads real-estate board rows ("RealEstate": a
    /// path, "GroupId", "PlayerId"), or gives a player its pairing PIN ("Pin", "PlayerId"). "As" names the saved id, and any "@name" value in a later step is replaced by it.
    /// </summary>
    public static class Seed
    {
        /// <summary>
        /// Loads data/seed.json into an empty database, where an empty database is one with no
        /// players and a seed file that exists, by running its steps in file order. Before each
        /// step runs, Resolve replaces every string value that starts with "@" with the id an
        /// earlier step saved under that "As" name, so a reference must come after the step it
        /// names, or the step throws. The step's first present key chooses its handler: a failed
        /// save or upload throws, while a missing font file only logs a warning and skips the step,
        /// so its "As" name is never set.
        /// </summary>
        private static readonly Dictionary<string, Func<IServiceProvider, JObject, Task<SaveResult>>> savers = new()
        {
            [nameof(AccountGroup)] = (sp, e) => sp.GetRequiredService<HierarchyServices>().SaveAccountGroupAsync(e.ToObject<AccountGroup>()),
            [nameof(DataGroup)] = (sp, e) => sp.GetRequiredService<PlaylistServices>().SaveDataGroupAsync(e.ToObject<DataGroup>()),
            [nameof(Site)] = (sp, e) => sp.GetRequiredService<PlayersServices>().SaveSiteAsync(e.ToObject<Site>()),
            [nameof(PlayerDefinition)] = (sp, e) => sp.GetRequiredService<PlayersServices>().SavePlayerAsync(e.ToObject<PlayerDefinition>()),
            [nameof(IwatchPlayerConfig)] = (sp, e) => sp.GetRequiredService<IRepositoryProvider>().GetRepository(typeof(IwatchPlayerConfig)).PersistAsync(e.ToObject<IwatchPlayerConfig>()),
            [nameof(DisplayDefinition)] = (sp, e) => sp.GetRequiredService<PlayersServices>().SaveDisplayAsync(e.ToObject<DisplayDefinition>()),
            [nameof(FontFamily)] = (sp, e) => sp.GetRequiredService<FontsServices>().SaveFontFamilyAsync(e.ToObject<FontFamily>()),
            [nameof(FontFamilyMember)] = (sp, e) => sp.GetRequiredService<FontsServices>().SaveFontFamilyMemberAsync(e.ToObject<FontFamilyMember>()),
            [nameof(TemplateDefinition)] = (sp, e) => sp.GetRequiredService<TemplatesServices>().SaveTemplateAsync(e.ToObject<TemplateDefinition>()),
            [nameof(TemplateComponent)] = (sp, e) => sp.GetRequiredService<TemplatesServices>().SaveTemplateComponentAsync(e.ToObject<TemplateComponent>()),
            [nameof(PlaylistDefinition)] = (sp, e) => sp.GetRequiredService<PlaylistServices>().SavePlaylistAsync(e.ToObject<PlaylistDefinition>()),
            [nameof(MediaClip)] = (sp, e) => sp.GetRequiredService<PlaylistServices>().SaveClipAsync(e.ToObject<MediaClip>()),
            [nameof(WebPageClip)] = (sp, e) => sp.GetRequiredService<PlaylistServices>().SaveClipAsync(e.ToObject<WebPageClip>()),
            [nameof(DisplayTemplateLink)] = (sp, e) => sp.GetRequiredService<PlayersServices>().SaveDisplayTemplateLinkAsync(e.ToObject<DisplayTemplateLink>()),
            [nameof(DisplayTemplateLinkPlaylist)] = (sp, e) => sp.GetRequiredService<PlayersServices>().SaveDisplayTemplateLinkPlaylistAsync(e.ToObject<DisplayTemplateLinkPlaylist>()),
            [nameof(Calvora.EvtaVel.Data.Schedule.Schedule)] = (sp, e) => sp.GetRequiredService<ScheduleServices>().SaveScheduleAsync(e.ToObject<Calvora.EvtaVel.Data.Schedule.Schedule>()),
            // Its row is keyed by the player, so a new one is marked Added.
            [nameof(Calvora.EvtaVel.Data.Schedule.PlayerDisplayOnOffSchedule)] = (sp, e) => { var s = e.ToObject<Calvora.EvtaVel.Data.Schedule.PlayerDisplayOnOffSchedule>(); s.EntityState = Calvora.Common.EntityState.Added; return sp.GetRequiredService<ScheduleServices>().SaveScheduleAsync(s); },
            [nameof(Calvora.EvtaVel.Data.Schedule.ScheduleEntry)] = (sp, e) => sp.GetRequiredService<ScheduleServices>().SaveScheduleEntryAsync(e.ToObject<Calvora.EvtaVel.Data.Schedule.ScheduleEntry>()),
            [nameof(MessageCollection)] = (sp, e) => sp.GetRequiredService<MessagesServices>().SaveCollectionAsync(e.ToObject<MessageCollection>()),
            [nameof(MessageItem)] = (sp, e) => sp.GetRequiredService<MessagesServices>().SaveMessageAsync(e.ToObject<MessageItem>()),
            [nameof(Calvora.EvtaVel.Data.DataProviderConfiguration)] = (sp, e) => sp.GetRequiredService<Calvora.EvtaVel.BusinessLayer.Data.DataProvidersServices>().SaveDataProviderConfigurationAsync(e.ToObject<Calvora.EvtaVel.Data.DataProviderConfiguration>()),
            [nameof(WeatherClip)] = (sp, e) => sp.GetRequiredService<PlaylistServices>().SaveClipAsync(e.ToObject<WeatherClip>()),
            [nameof(ExternalDataClip)] = (sp, e) => sp.GetRequiredService<PlaylistServices>().SaveClipAsync(e.ToObject<ExternalDataClip>()),
            [nameof(ScheduleClip)] = (sp, e) => sp.GetRequiredService<PlaylistServices>().SaveClipAsync(e.ToObject<ScheduleClip>()),
            [nameof(MessageClip)] = (sp, e) => sp.GetRequiredService<PlaylistServices>().SaveClipAsync(e.ToObject<MessageClip>()),
            [nameof(UrgentMessageConfig)] = (sp, e) => sp.GetRequiredService<UrgentMessageServices>().SaveUrgentMessageAsync(e.ToObject<UrgentMessageConfig>()),
            [nameof(TransportClip)] = (sp, e) => sp.GetRequiredService<PlaylistServices>().SaveClipAsync(e.ToObject<TransportClip>()),
            [nameof(Calvora.EvtaVel.Data.Parkings.Parking)] = (sp, e) => sp.GetRequiredService<Calvora.EvtaVel.BusinessLayer.Data.Parkings.ParkingsServices>().SaveParkingAsync(e.ToObject<Calvora.EvtaVel.Data.Parkings.Parking>()),
            [nameof(Calvora.EvtaVel.Data.Parkings.ParkingEntry)] = (sp, e) => sp.GetRequiredService<Calvora.EvtaVel.BusinessLayer.Data.Parkings.ParkingsServices>().SaveParkingEntryAsync(e.ToObject<Calvora.EvtaVel.Data.Parkings.ParkingEntry>()),
            [nameof(ParkingClip)] = (sp, e) => sp.GetRequiredService<PlaylistServices>().SaveClipAsync(e.ToObject<ParkingClip>()),
            [nameof(Calvora.EvtaVel.Data.Directory.Directory)] = (sp, e) => sp.GetRequiredService<Calvora.EvtaVel.BusinessLayer.Directory.DirectoryServices>().SaveDirectoryAsync(e.ToObject<Calvora.EvtaVel.Data.Directory.Directory>()),
            [nameof(Calvora.EvtaVel.Data.Directory.DirectoryEntry)] = (sp, e) => sp.GetRequiredService<Calvora.EvtaVel.BusinessLayer.Directory.DirectoryServices>().SaveDirectoryEntryAsync(e.ToObject<Calvora.EvtaVel.Data.Directory.DirectoryEntry>()),
            [nameof(DirectoryClip)] = (sp, e) => sp.GetRequiredService<PlaylistServices>().SaveClipAsync(e.ToObject<DirectoryClip>()),
            [nameof(RealEstateClip)] = (sp, e) => sp.GetRequiredService<PlaylistServices>().SaveClipAsync(e.ToObject<RealEstateClip>()),
            [nameof(Calvora.EvtaVel.Components.RealEstateComponent)] = (sp, e) => sp.GetRequiredService<RealEstateServices>().SaveRealEstateComponentAsync(e.ToObject<Calvora.EvtaVel.Components.RealEstateComponent>()),
            [nameof(TemplateDataSource)] = (sp, e) => sp.GetRequiredService<TemplatesServices>().SaveTemplateDataSourceAsync(e.ToObject<TemplateDataSource>()),
            [nameof(TemplateDataSourceLink)] = (sp, e) => sp.GetRequiredService<TemplatesServices>().SaveTemplateDataSourceLinkAsync(e.ToObject<TemplateDataSourceLink>()),
            [nameof(DynamicFieldDefinition)] = (sp, e) => sp.GetRequiredService<TemplatesServices>().SaveDynamicFieldAsync(e.ToObject<DynamicFieldDefinition>()),
            [nameof(Calvora.EvtaVel.Data.Transport.TransportMessageCollection)] = (sp, e) => sp.GetRequiredService<Calvora.EvtaVel.BusinessLayer.Data.Transport.TransportServices>().SaveMessageCollectionAsync(e.ToObject<Calvora.EvtaVel.Data.Transport.TransportMessageCollection>()),
            [nameof(Calvora.EvtaVel.Data.Transport.TransportMessageItem)] = (sp, e) => sp.GetRequiredService<Calvora.EvtaVel.BusinessLayer.Data.Transport.TransportServices>().SaveMessageAsync(e.ToObject<Calvora.EvtaVel.Data.Transport.TransportMessageItem>()),
            [nameof(Calvora.EvtaVel.Data.Transport.TransportMessageDisplayGroupCollection)] = (sp, e) => sp.GetRequiredService<Calvora.EvtaVel.BusinessLayer.Data.Transport.TransportServices>().SaveMessageDisplayGroupCollectionAsync(e.ToObject<Calvora.EvtaVel.Data.Transport.TransportMessageDisplayGroupCollection>()),
            [nameof(Calvora.EvtaVel.Data.Transport.TransportMessageDisplayGroup)] = (sp, e) => sp.GetRequiredService<Calvora.EvtaVel.BusinessLayer.Data.Transport.TransportServices>().SaveDisplayGroupAsync(e.ToObject<Calvora.EvtaVel.Data.Transport.TransportMessageDisplayGroup>()),
            [nameof(GoogleClip)] = (sp, e) => sp.GetRequiredService<PlaylistServices>().SaveClipAsync(e.ToObject<GoogleClip>()),
            [nameof(LiveStreamClip)] = (sp, e) => sp.GetRequiredService<PlaylistServices>().SaveClipAsync(e.ToObject<LiveStreamClip>()),
            [nameof(InputSourceClip)] = (sp, e) => sp.GetRequiredService<PlaylistServices>().SaveClipAsync(e.ToObject<InputSourceClip>()),
            [nameof(Office365Clip)] = (sp, e) => sp.GetRequiredService<PlaylistServices>().SaveClipAsync(e.ToObject<Office365Clip>()),
            [nameof(OutlookCalendarClip)] = (sp, e) => sp.GetRequiredService<PlaylistServices>().SaveClipAsync(e.ToObject<OutlookCalendarClip>()),
            [nameof(ReferenceClip)] = (sp, e) => sp.GetRequiredService<PlaylistServices>().SaveClipAsync(e.ToObject<ReferenceClip>()),
            [nameof(PlaylistClip)] = (sp, e) => sp.GetRequiredService<PlaylistServices>().SaveClipAsync(e.ToObject<PlaylistClip>()),
            [nameof(FacebookClip)] = (sp, e) => sp.GetRequiredService<PlaylistServices>().SaveClipAsync(e.ToObject<FacebookClip>()),
            [nameof(Calvora.EvtaVel.Components.WebFrameComponent)] = (sp, e) => sp.GetRequiredService<PlayersServices>().SaveWebComponentAsync(e.ToObject<Calvora.EvtaVel.Components.WebFrameComponent>()),
            [nameof(Calvora.EvtaVel.Data.Directory.DirectoryComponent)] = (sp, e) => sp.GetRequiredService<PlayersServices>().SaveDirectoryComponentAsync(e.ToObject<Calvora.EvtaVel.Data.Directory.DirectoryComponent>()),
            [nameof(Calvora.EvtaVel.Components.ExternalDataComponent)] = (sp, e) => sp.GetRequiredService<PlayersServices>().SaveExternalDataComponentAsync(e.ToObject<Calvora.EvtaVel.Components.ExternalDataComponent>()),
            [nameof(Calvora.EvtaVel.Transport.TransportComponent)] = (sp, e) => sp.GetRequiredService<PlayersServices>().SaveTransportComponentAsync(e.ToObject<Calvora.EvtaVel.Transport.TransportComponent>()),
            [nameof(Calvora.EvtaVel.TextToSpeech.TextToSpeechComponent)] = (sp, e) => sp.GetRequiredService<PlayersServices>().SaveTextToSpeechComponentAsync(e.ToObject<Calvora.EvtaVel.TextToSpeech.TextToSpeechComponent>()),
            [nameof(Calvora.EvtaVel.MotionDetection.MotionDetectionComponent)] = (sp, e) => sp.GetRequiredService<PlayersServices>().SaveMotionDetectionComponentAsync(e.ToObject<Calvora.EvtaVel.MotionDetection.MotionDetectionComponent>()),
            [nameof(ColorTheme)] = (sp, e) => sp.GetRequiredService<TemplatesServices>().SaveColorThemeAsync(e.ToObject<ColorTheme>()),
            [nameof(ColorThemeEntry)] = (sp, e) => sp.GetRequiredService<TemplatesServices>().SaveColorThemeEntryAsync(e.ToObject<ColorThemeEntry>()),
            // A link's theme is saved with its link.
            [nameof(DisplayTemplateLinkColorTheme)] = async (sp, e) =>
            {
                var players = sp.GetRequiredService<PlayersServices>();
                var theme = e.ToObject<DisplayTemplateLinkColorTheme>();
                var link = await players.GetDisplayTemplateLinkAsync(theme.DisplayTemplateLinkId).ConfigureAwait(false);
                link.ColorThemes.Add(theme);
                return await players.SaveDisplayTemplateLinkAsync(link).ConfigureAwait(false);
            },
            [nameof(DisplayScenario)] = (sp, e) => sp.GetRequiredService<Calvora.EvtaVel.BusinessLayer.Scenario.ScenarioServices>().SaveScenarioAsync(e.ToObject<DisplayScenario>()),
        };

        public static async Task RunAsync(IServiceProvider services, ServerFolders folders)
        {
            var context = services.GetRequiredService<IxraNix>();
            var seedFile = Path.Combine(folders.Data, "seed.json");
            // Only an empty database is seeded.
            if (!File.Exists(seedFile) || await context.Players.AnyAsync().ConfigureAwait(false))
                return;
            var logger = services.GetRequiredService<ILogger>();
            var ids = new Dictionary<string, long>();
            foreach (JObject step in JArray.Parse(await File.ReadAllTextAsync(seedFile).ConfigureAwait(false)))
            {
                Resolve(step, ids);
                long id;
                if (step["Save"] != null)
                {
                    var result = await savers[(string)step["Save"]](services, (JObject)step["Entity"]).ConfigureAwait(false);
                    if (result.Result == SaveResultTypes.Failed)
                        throw new InvalidOperationException($"Seed: saving {step["Save"]} failed: {result.Exception?.GetBaseException().Message}", result.Exception);
                    id = Convert.ToInt64(result.Identifier);
                }
                else if (step["Upload"] != null)
                {
                    var path = (string)step["Upload"];
                    await using var stream = File.OpenRead(Path.Combine(folders.Data, path));
                    var results = new SaveResults<Calvora.EvtaVel.Files.File>();
                    var file = await services.GetRequiredService<FilesServices>().SaveFileAsync(Path.GetFileName(path), stream, (long)step["DataGroupId"], results: results).ConfigureAwait(false);
                    id = file?.Id ?? throw new InvalidOperationException($"Seed: uploading {path} failed: {string.Join("; ", results.Errors.Select(e => e.Message))}");
                }
                else if (step["Font"] != null)
                {
                    var path = Path.Combine(folders.Data, (string)step["Font"]);
                    if (!File.Exists(path))
                    {
                        logger.LogWarning("Seed: font file {Path} is missing, its step is skipped", path);
                        continue;
                    }
                    await using var stream = File.OpenRead(path);
                    id = (await services.GetRequiredService<FontsServices>().SaveFontFileContentAsync(stream, Path.GetFileName(path)).ConfigureAwait(false)).fontFile.Id;
                }
                else if (step["RealEstate"] != null)
                {
                    // The real-estate board's rows (a file: table name to rows) go into the real-estate
                    // store, and the group "GroupId" is linked to the player "PlayerId".
                    var realEstate = services.GetRequiredService<SyneRioDataContext>();
                    foreach (var table in JObject.Parse(await File.ReadAllTextAsync(Path.Combine(folders.Data, (string)step["RealEstate"])).ConfigureAwait(false)).Properties())
                        foreach (var row in (JArray)table.Value)
                            realEstate.Add(row.ToObject(realEstate.GetType().GetProperty(table.Name).PropertyType.GetGenericArguments()[0]));
                    await realEstate.SaveChangesAsync().ConfigureAwait(false);
                    id = (long)step["GroupId"];
                    await services.GetRequiredService<RealEstateServices>().AssociatePlayerWithGroupAsync((long)step["PlayerId"], id).ConfigureAwait(false);
                }
                else
                {
                    // The pairing PIN an operator would generate for the player, given here so it is known.
                    var pin = new Calvora.DAL.Entities.PlayerActivationPin { Pin = (string)step["Pin"], PlayerId = (long)step["PlayerId"], CreationDate = DateTimeOffset.Now };
                    context.Add(pin);
                    await context.SaveChangesAsync().ConfigureAwait(false);
                    id = pin.Id;
                }
                if (step["As"] != null)
                    ids[(string)step["As"]] = id;
            }
            logger.LogInformation("Seed loaded from {File}", seedFile);
        }

        private static void Resolve(JObject token, Dictionary<string, long> ids)
        {
            foreach (var value in token.Descendants().OfType<JValue>().Where(v => v.Type == JTokenType.String && ((string)v).StartsWith("@")).ToList())
            {
                var name = ((string)value).Substring(1);
                value.Replace(ids.TryGetValue(name, out var id) ? id : throw new InvalidOperationException("Seed: unknown reference @" + name));
            }
        }
    }
}
