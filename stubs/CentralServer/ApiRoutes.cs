// Stands in for the central server's API: each route of the API client (019) answered through the
// business layer's services, running as the player the bearer token names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer;
using Calvora.EvtaVel.BusinessLayer.Alerts;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.BusinessLayer.Data;
using Calvora.EvtaVel.BusinessLayer.Directory;
using Calvora.EvtaVel.BusinessLayer.Files;
using Calvora.EvtaVel.BusinessLayer.Fonts;
using Calvora.EvtaVel.BusinessLayer.Player.Display;
using Calvora.EvtaVel.BusinessLayer.Players;
using Calvora.EvtaVel.BusinessLayer.Playlists;
using Calvora.EvtaVel.BusinessLayer.RealEstate;
using Calvora.EvtaVel.BusinessLayer.RealEstate.Members;
using Calvora.EvtaVel.BusinessLayer.RealEstate.Transactions;
using Calvora.EvtaVel.BusinessLayer.Schedule;
using Calvora.EvtaVel.BusinessLayer.Templates;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Messages;
using Calvora.EvtaVel.Data.RealEstate;
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.Data.Transport;
using Calvora.EvtaVel.Data.Weather;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Products.Player;
using Calvora.EvtaVel.Products.Player.Alerts;
using Calvora.EvtaVel.Template;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using MessagesServices = Calvora.EvtaVel.BusinessLayer.Data.Messages.MessagesServices;
using UrgentMessageServices = Calvora.EvtaVel.BusinessLayer.Data.Messages.UrgentMessageServices;
using ParkingsServices = Calvora.EvtaVel.BusinessLayer.Data.Parkings.ParkingsServices;
using TransportServices = Calvora.EvtaVel.BusinessLayer.Data.Transport.TransportServices;
using WeatherServices = Calvora.EvtaVel.BusinessLayer.Data.Weather.WeatherServices;

namespace CentralServer
{
    public static class ApiRoutes
    {
        /// <summary>
        /// JSON as the client reads it (Newtonsoft, default settings); nothing found is 404.
        /// </summary>
        private static async Task<IResult> Json<T>(Task<T> task)
        {
            var value = await task.ConfigureAwait(false);
            return value == null ? Results.NotFound() : Results.Text(JsonConvert.SerializeObject(value), "application/json");
        }

        private static async Task<IResult> Done(Task task)
        {
            await task.ConfigureAwait(false);
            return Results.Ok();
        }

        /// <summary>
        /// A save the service reports as failed is a server error, with the service's message.
        /// </summary>
        private static async Task<IResult> Done(Task<SaveResult> task)
        {
            var result = await task.ConfigureAwait(false);
            return result?.Result == SaveResultTypes.Failed ? Results.Problem(result.Exception?.Message ?? "The save failed") : Results.Ok();
        }

        private static async Task<IResult> Content(Task<StreamWithType> task)
        {
            var content = await task.ConfigureAwait(false);
            return content?.Stream == null ? Results.NotFound() : Results.Stream(content.Stream, content.ContentType ?? "application/octet-stream", enableRangeProcessing: content.Stream.CanSeek);
        }

        private static async Task<T> Body<T>(HttpRequest request)
        {
            using var reader = new StreamReader(request.Body);
            return JsonConvert.DeserializeObject<T>(await reader.ReadToEndAsync().ConfigureAwait(false));
        }

        private static long PlayerOf(HttpContext context) => long.Parse(context.User.FindFirst("sub").Value);

        /// <summary>
        /// The business layer's refusals become the statuses the client expects: 403 not allowed,
        /// 410 deleted.
        /// </summary>
        private static async ValueTask<object> Guard(EndpointFilterInvocationContext context, EndpointFilterDelegate next)
        {
            try
            {
                return await next(context).ConfigureAwait(false);
            }
            catch (DeletedEntityException)
            {
                return Results.StatusCode(StatusCodes.Status410Gone);
            }
            catch (AuthorizationException)
            {
                return Results.StatusCode(await MissingAsync(context, next).ConfigureAwait(false) ? StatusCodes.Status410Gone : StatusCodes.Status403Forbidden);
            }
        }

        /// <summary>
        /// An entity that no longer exists fails the access check before it is looked up: read
        /// again as the server itself, a GET that finds nothing means it was deleted.
        /// </summary>
        private static async Task<bool> MissingAsync(EndpointFilterInvocationContext context, EndpointFilterDelegate next)
        {
            if (!HttpMethods.IsGet(context.HttpContext.Request.Method))
                return false;
            using var scope = context.HttpContext.RequestServices.CreateScope();
            for (var i = 0; i < context.Arguments.Count; i++)
                if (context.Arguments[i] is BaseServices)
                    context.Arguments[i] = scope.ServiceProvider.GetRequiredService(context.Arguments[i].GetType());
            try
            {
                return await next(context).ConfigureAwait(false) is IStatusCodeHttpResult { StatusCode: StatusCodes.Status404NotFound };
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static void Map(WebApplication app)
        {
            var api = app.MapGroup("/api").AddEndpointFilter(Guard);
            MapPlayers(api);
            MapDisplays(api);
            MapRealEstate(api);
            MapContent(api);
            MapPlaylistsAndTemplates(api);
            MapData(api);
            MapSignals(api);
        }

        private static void MapPlayers(RouteGroupBuilder api)
        {
            api.MapGet("players/{id:long}", (long id, PlayersServices s) => Json(s.GetPlayerAsync(id)));
            api.MapGet("players/{id:long}/displayonoffschedule", (long id, PlayersServices s) => Json(s.GetPlayerDisplayOnOffScheduleAsync(id)));
            api.MapGet("players/{id:long}/commands", (long id, bool? onlyOpen, bool? includeResults, PlayerCommandsServices s) => Json(s.GetIwatchCommandsForPlayerAsync(id, onlyOpen ?? false, includeResults ?? true)));
            api.MapGet("players/{id:long}/iwatchconfig", (long id, PlayersServices s) => Json(s.GetIwatchConfigForPlayerAsync(id)));
            api.MapGet("players/{id:long}/alertthresholds", (long id, AlertsServices s) => Json(s.GetThresholdsForPlayerAsync(id)));
            api.MapGet("players/{id:long}/displays", (long id, PlayersServices s) => Json(s.GetDisplaysForPlayerAsync(id)));
            api.MapPost("players/{id:long}/screenshots", async (long id, long? displayId, DateTimeOffset? timeStamp, string extension, byte? playStatus, string hash, bool? onDemand, HttpRequest request, PlayersServices s) =>
            {
                var form = await request.ReadFormAsync().ConfigureAwait(false);
                foreach (var file in form.Files.Where(f => f.Name == "files"))
                {
                    using var content = new MemoryStream();
                    await file.CopyToAsync(content).ConfigureAwait(false);
                    var saved = await Done(s.SavePlayerDisplayScreenshotAsync(new Calvora.EvtaVel.Products.Player.PlayerDisplayScreenshot
                    {
                        PlayerId = id,
                        PlayerDisplayId = displayId,
                        DateTime = timeStamp ?? DateTimeOffset.Now,
                        FileExtension = extension,
                        Hash = hash == null ? null : Convert.FromBase64String(hash),
                        OnDemand = onDemand ?? false,
                        Content = content.ToArray(),
                    }));
                    if (saved is not Microsoft.AspNetCore.Http.HttpResults.Ok) return saved;
                }
                return Results.Ok();
            });
            api.MapPost("players/{id:long}/health", async (long id, HttpRequest request, PlayersServices s) => await Done(s.SaveHealthAsync(id, await Body<PlayerHealth>(request))));
            api.MapPost("players/{id:long}/specs", async (long id, HttpRequest request, PlayersServices s) =>
            {
                var specs = await Body<PlayerAdvanceDetails>(request);
                specs.Id = id;
                return await Done(s.SaveAdvanceDetailsAsync(specs));
            });
            api.MapPost("playercommands/{id:long}/result", async (long id, PlayerCommandState? state, HttpRequest request, PlayerCommandsServices s) =>
            {
                var result = await Body<PlayerCommandResult>(request);
                result.PlayerCommandId = id;
                return await Done(s.SaveCommandResultAsync(result, state ?? PlayerCommandState.Done));
            });
            api.MapPost("players/{id:long}/logfiles", async (long id, HttpRequest request, PlayersServices s) =>
            {
                var file = (await request.ReadFormAsync().ConfigureAwait(false)).Files.GetFile("file");
                if (file == null) return Results.BadRequest();
                using var stream = file.OpenReadStream();
                return await Done(s.SaveLogFilesAsync(id, stream));
            });
            api.MapPost("players/{id:long}/logfiles/{type}/{date}", async (long id, string type, string date, HttpRequest request, PlayersServices s, ISessionProvider server) =>
            {
                // The iwatch writes the day as yyyyMMdd.
                if (!DateOnly.TryParseExact(date, "yyyyMMdd", out var day)) return Results.BadRequest();
                // A player may read itself but not insert into itself: the server checks the first
                // and saves the file as itself, as it does for its jobs.
                await s.CheckAccessToPlayer(id, Operations.Read);
                using var session = server.StartSession();
                var services = (PlayersServices)session.GetService(typeof(PlayersServices));
                return await Done(services.SaveLogFileAsync(id, type, day, request.Body, request.Headers.ContentEncoding.FirstOrDefault()));
            });
            api.MapPost("players/{id:long}/alerts", async (long id, HttpRequest request, PlayersServices s) => await Done(s.SavePlayerAlertsAsync(await Body<AlertPayload>(request))));
        }

        private static void MapDisplays(RouteGroupBuilder api)
        {
            api.MapGet("displays/{id:long}", (long id, PlayersServices s) => Json(s.GetDisplayAsync(id)));
            api.MapGet("displays/{id:long}/links", (long id, PlayersServices s) => Json(s.GetDisplayTemplateLinksAsync(id)));
            api.MapPost("displays/monitoringvalues", async (HttpRequest request, DisplayMonitoringServices s) => await Done(s.SaveCurrentValuesAsync(await Body<DisplayMonitoringValues>(request))));
            api.MapGet("displaylinks/{id:long}", (long id, PlayersServices s) => Json(s.GetDisplayTemplateLinkAsync(id)));
            api.MapGet("displaylinks/{id:long}/colorthemes", (long id, PlayersServices s) => Json(s.GetDisplayTemplateLinkColorThemesAsync(id)));
            api.MapGet("displaylinks/{id:long}/components", (long id, PlayersServices s) => Json(s.GetComponentsForLinkAsync(id)));
            api.MapGet("displaylinks/{id:long}/dynamicfields", (long id, PlayersServices s) => Json(s.GetDynamicFieldsForTemplateLink(id)));
            api.MapGet("displaylinks/{id:long}/playlists", (long id, bool? includePlaylists, PlayersServices s) => Json(s.GetPlaylistsForLinkAsync(id, includePlaylists ?? true)));
            api.MapGet("displaydynamicfields/{id:long}", (long id, PlayersServices s) => Json(s.GetDynamicField(id)));
            api.MapGet("scenarios/{id:long}", (long id, Calvora.EvtaVel.BusinessLayer.Scenario.ScenarioServices s) => Json(s.GetScenarioAsync(id)));
            api.MapGet("components/directory/{id:long}", (long id, PlayersServices s) => Json(s.GetDirectoryComponentConfigurationAsync(id)));
            api.MapGet("components/externaldata/{id:long}", (long id, PlayersServices s) => Json(s.GetExternalDataComponentConfigurationAsync(id)));
            api.MapGet("components/motiondetection/{id:long}", (long id, PlayersServices s) => Json(s.GetMotionDetectionComponentConfigurationAsync(id)));
            api.MapGet("components/texttospeech/{id:long}", (long id, PlayersServices s) => Json(s.GetTextToSpeechComponentConfigurationAsync(id)));
            api.MapGet("components/transport/{id:long}", (long id, PlayersServices s) => Json(s.GetTransportComponentConfigurationAsync(id)));
            api.MapGet("components/web/{id:long}", (long id, PlayersServices s) => Json(s.GetWebComponentConfigurationAsync(id)));
            api.MapGet("components/realestate/{id:long}", (long id, RealEstateServices s) => Json(s.GetRealEstateComponentConfigurationAsync(id)));
        }

        private static void MapRealEstate(RouteGroupBuilder api)
        {
            api.MapGet("realestate/players/{playerId:long}/group", (long playerId, RealEstateServices s) => Json(s.GetGroupForPlayerAsync(playerId)));
            api.MapGet("realestate/groups/{id:int}", (int id, RealEstateServices s) => Json(s.GetGroupAsync(id)));
            api.MapGet("realestate/groups/{id:long}/data", (long id, RealEstateServices s) => Json(s.GetGroupDataByGroupesId(id)));
            api.MapGet("realestate/groups/{id:long}/firms", (long id, RealEstateServices s) => Json(s.GetGroupFirmsAsync(id)));
            api.MapGet("realestate/groups/{id:long}/members", (long id, RealEstateServices s) => Json(s.GetGroupMembersAsync(id)));
            api.MapGet("realestate/groups/{id:long}/offices", (long id, RealEstateServices s) => Json(s.GetGroupOfficesAsync(id)));
            api.MapGet("realestate/firms/{code}", (string code, RealEstateServices s) => Json(s.GetFirmAsync(code)));
            api.MapGet("realestate/offices/{code}", (string code, RealEstateServices s) => Json(s.GetOfficeAsync(code)));
            api.MapGet("realestate/members/{code}", (string code, MembersServices s) => Json(s.GetMemberAsync(code)));
            api.MapPost("realestate/groups/{groupId:long}/offices/{officeCode}/transactions", async (long groupId, string officeCode, HttpRequest r, ITransactionsProviderFactory f) =>
            {
                var provider = await f.GetTransactionProviderForGroupAsync(groupId).ConfigureAwait(false);
                return provider == null ? Results.NotFound() : await Json(provider.GetTransactionsForOfficeAsync(officeCode, await Body<TransactionsProviderRequest>(r)));
            });
        }

        private static void MapContent(RouteGroupBuilder api)
        {
            api.MapGet("files/{id:long}", (long id, FilesServices s) => Json(s.GetFile(id)));
            api.MapGet("files/{id:long}/content", (long id, FilesServices s) => Content(s.GetFileContent(id)));
            api.MapGet("filegroups/{id:long}", (long id, long? version, FilesServices s) => Json(s.GetFileGroup(id, version ?? 0)));
            api.MapGet("filegroups/{id:long}/versions/{versionName}/content", (long id, string versionName, long? referenceId, FilesServices s) => Content(s.GetFileGroupVersionContent(id, versionName, referenceId ?? 0)));
            api.MapGet("fontfamilies/{id:long}", (long id, FontsServices s) => Json(s.GetFontFamilyAsync(id)));
            api.MapGet("fontfamilies/{id:long}/members", (long id, FontsServices s) => Json(s.GetFontFamilyMembersAsync(id)));
            api.MapGet("fontfamilymembers/{id:long}", (long id, FontsServices s) => Json(s.GetFontFamilyMemberAsync(id)));
            api.MapGet("fontfiles/{id:long}/content", (long id, FontsServices s) => Content(s.GetFontFileContentAsync(id)));
            api.MapGet("directories/{id:long}", (long id, DirectoryServices s) => Json(s.GetDirectoryAsync(id)));
            api.MapGet("directories/{id:long}/entries", (long id, DirectoryServices s) => Json(s.GetDirectoryEntriesAsync(id)));
            api.MapGet("directoryentries/{id:long}", (long id, DirectoryServices s) => Json(s.GetDirectoryEntryAsync(id)));
            api.MapGet("directorymaps/{id:long}/points", (long id, DirectoryServices s) => Json(s.GetDirectoryMapPointsAsync(id)));
            api.MapGet("proxy", async (string url, long? fileId, string[] header, HttpRequest request, FilesServices files, ExternalHttpProvider http) =>
            {
                // A file's own bytes, or the page at url; no data is 206.
                if (fileId != null) return await Content(files.GetFileContent(fileId.Value));
                if (url == null) return Results.BadRequest();
                http.Uri = new Uri(url);
                http.RequestHeaders = header?.Length > 0 ? string.Join("|", header) : null;
                try
                {
                    var stream = await http.GetStreamAsync().ConfigureAwait(false);
                    return stream == null ? Results.StatusCode(StatusCodes.Status206PartialContent) : Results.Stream(stream, http.ContentType ?? "application/octet-stream");
                }
                catch (DataNotAvailableException)
                {
                    return Results.StatusCode(StatusCodes.Status206PartialContent);
                }
            });
            // Clip data is gathered by the central server's own providers, which this stand-in does
            // not have: no proxy data.
            api.MapGet("proxy/clips/{uniqueIdentifier}", () => Results.StatusCode(StatusCodes.Status206PartialContent));
            // The provider's page (its PageId value) with its posts, from data/feeds/facebook/<PageId>.json; 206 when there is none.
            // The clip's amountOfPostsToLoad keeps that many of the page's first posts; the file's fixed dates are not filtered.
            api.MapGet("proxy/facebook/{dataProviderId:long}", async (long dataProviderId, int? amountOfPostsToLoad, DataProvidersServices s, ServerFolders folders) =>
            {
                var pageId = (await s.GetDataProviderConfigurationByIdAsync(dataProviderId).ConfigureAwait(false))?.ConfigurationValues?.FirstOrDefault(v => v.Key == "PageId")?.Value;
                var file = new FileInfo(Path.Combine(folders.Data, "feeds", "facebook", Path.GetFileName(pageId ?? "") + ".json"));
                if (string.IsNullOrEmpty(pageId) || !file.Exists)
                    return Results.StatusCode(StatusCodes.Status206PartialContent);
                var page = JsonConvert.DeserializeObject<Calvora.EvtaVel.Data.Facebook.FacebookPage>(await File.ReadAllTextAsync(file.FullName).ConfigureAwait(false));
                if (amountOfPostsToLoad > 0 && page.feed != null)
                    page.feed = page.feed.Take(amountOfPostsToLoad.Value).ToList();
                return Results.Text(JsonConvert.SerializeObject(new Calvora.EvtaVel.Data.Facebook.FacebookWithModificationDate { Page = page, LastModificationDate = file.LastWriteTimeUtc }), "application/json");
            });
        }

        private static void MapPlaylistsAndTemplates(RouteGroupBuilder api)
        {
            api.MapGet("playlists/{id:long}", (long id, PlaylistServices s) => Json(s.GetPlaylistAsync(id)));
            api.MapPost("playlists", async (HttpRequest r, PlaylistServices s) => await Json(s.SavePlaylistAsync(await Body<PlaylistDefinition>(r))));
            api.MapGet("playlists/{id:long}/clips", (long id, PlaylistServices s) => Json(s.GetClipsForPlaylistAsync(id)));
            api.MapGet("clips/{id:long}", (long id, PlaylistServices s) => Json(s.GetClipAsync(id)));
            api.MapPost("clips", async (bool? removeExpiredClips, HttpRequest r, PlaylistServices s) => await Json(s.SaveClipsAsync(await Body<List<Clip>>(r), removeExpiredClips ?? false)));
            api.MapGet("clips/{id:long}/dynamicfields", (long id, PlaylistServices s) => Json(s.GetClipDynamicFieldsAsync(id)));
            api.MapGet("clips/{id:long}/externaldatasettings", (long id, PlaylistServices s) => Json(s.GetClipExternalDataSettingsAsync(id)));
            api.MapGet("playlists/groups", (long accountGroupId, PlaylistServices s) => Json(s.GetDataGroupsByAccountGroup(accountGroupId)));
            api.MapPost("playlists/groups", async (HttpRequest r, PlaylistServices s) => await Json(s.SaveDataGroupAsync(await Body<DataGroup>(r))));
            api.MapGet("playlists/groups/{id:long}", (long id, PlaylistServices s) => Json(s.GetDataGroup(id)));
            api.MapGet("playlists/groups/{id:long}/playlists", (long id, PlaylistServices s) => Json(s.GetPlaylistsInGroup(id)));
            api.MapGet("playlists/groups/{id:long}/groups", (long id, PlaylistServices s) => Json(s.GetDataGroupsInDataGroupAsync(id)));

            api.MapGet("templates/{id:long}", (long id, TemplatesServices s) => Json(s.GetTemplateAsync(id)));
            api.MapPost("templates", async (HttpRequest r, TemplatesServices s) => await Json(s.SaveTemplateAsync(await Body<TemplateDefinition>(r))));
            api.MapGet("templates/{id:long}/dynamicfields", (long id, TemplatesServices s) => Json(s.GetDynamicFieldForTemplateAsync(id)));
            api.MapGet("dynamicfields/{id:long}", (long id, TemplatesServices s) => Json(s.GetDynamicFieldAsync(id)));
            api.MapPost("dynamicfields", async (HttpRequest r, TemplatesServices s) => await Json(s.SaveDynamicFieldAsync(await Body<DynamicFieldDefinition>(r))));
            api.MapGet("templatecomponents/{id:long}", (long id, TemplatesServices s) => Json(s.GetTemplateComponentAsync(id)));
            api.MapPost("templatecomponents", async (HttpRequest r, TemplatesServices s) => await Json(s.SaveTemplateComponentAsync(await Body<TemplateComponent>(r))));
            api.MapGet("templates/{id:long}/files", (long id, bool? includeFile, TemplatesServices s) => Json(s.GetTemplateFilesAsync(id, includeFile ?? true)));
            api.MapGet("templates/{id:long}/themes", (long id, bool? includeTheme, TemplatesServices s) => Json(s.GetTemplateColorThemesAsync(id, includeTheme ?? true)));
            api.MapGet("templates/{id:long}/datasourcelinks", (long id, TemplatesServices s) => Json(s.GetTemplateDataSourceLinksAsync(id)));
            api.MapGet("colorthemes/{id:long}", (long id, bool? includeEntries, TemplatesServices s) => Json(s.GetColorThemeAsync(id, includeEntries ?? true)));
            api.MapPost("colorthemes", async (HttpRequest r, TemplatesServices s) => await Json(s.SaveColorThemeAsync(await Body<ColorTheme>(r))));
            api.MapGet("colorthemes/{id:long}/entries", (long id, TemplatesServices s) => Json(s.GetColorThemeEntriesAsync(id)));
            api.MapGet("colorthemeentries/{id:long}", (long id, TemplatesServices s) => Json(s.GetColorThemeEntryAsync(id)));
            api.MapPost("colorthemeentries", async (HttpRequest r, TemplatesServices s) => await Json(s.SaveColorThemeEntryAsync(await Body<ColorThemeEntry>(r))));
            api.MapPost("datasources", async (HttpRequest r, TemplatesServices s) => await Json(s.SaveTemplateDataSourceAsync(await Body<TemplateDataSource>(r))));
            api.MapGet("datasources/{id:long}", (long id, TemplatesServices s) => Json(s.GetDataSourceAsync(id)));
            api.MapPost("datasourcelinks", async (HttpRequest r, TemplatesServices s) => await Json(s.SaveTemplateDataSourceLinkAsync(await Body<TemplateDataSourceLink>(r))));
            api.MapGet("datasourcelinks/{id:long}", (long id, TemplatesServices s) => Json(s.GetDataSourceLinkAsync(id)));
            api.MapGet("templates/groups", (long accountGroupId, TemplatesServices s) => Json(s.GetDataGroupsByAccountGroup(accountGroupId)));
            api.MapPost("templates/groups", async (HttpRequest r, TemplatesServices s) => await Json(s.SaveDataGroupAsync(await Body<DataGroup>(r))));
            api.MapGet("templates/groups/{id:long}", (long id, TemplatesServices s) => Json(s.GetDataGroup(id)));
            api.MapGet("templates/groups/{id:long}/templates", (long id, TemplatesServices s) => Json(s.GetTemplatesInGroup(id)));
            api.MapGet("templates/groups/{id:long}/groups", (long id, TemplatesServices s) => Json(s.GetDataGroupsInDataGroupAsync(id)));
        }

        private static void MapData(RouteGroupBuilder api)
        {
            api.MapGet("dataproviders/{id:long}", (long id, DataProvidersServices s) => Json(s.GetDataProviderConfigurationByIdAsync(id)));
            api.MapGet("messagecollections/{id:long}", (long id, MessagesServices s) => Json(s.GetCollectionByIdAsync(id)));
            api.MapGet("messagecollections/{id:long}/messages", (long id, MessagesServices s) => Json(s.GetCollectionMessagesAsync(id)));
            api.MapGet("messages/{id:long}", (long id, MessagesServices s) => Json(s.GetMessageAsync(id)));
            api.MapGet("messages/{id:long}/fields", (long id, MessagesServices s) => Json(s.GetMessageFieldsAsync(id)));
            api.MapGet("parkings/{id:long}", (long id, ParkingsServices s) => Json(s.GetParkingByIdAsync(id)));
            api.MapGet("parkings/{id:long}/entries", (long id, ParkingsServices s) => Json(s.GetLastParkingEntriesByParkingIdAsync(id)));
            api.MapGet("parkingentries/{id:long}", (long id, ParkingsServices s) => Json(s.GetParkingEntryAsync(id)));

            api.MapGet("schedules", (long accountGroupId, ScheduleServices s) => Json(s.GetSchedulesByAccountGroupAsync(accountGroupId)));
            api.MapPost("schedules", async (HttpRequest r, ScheduleServices s) => await Json(s.SaveScheduleAsync(await Body<Calvora.EvtaVel.Data.Schedule.Schedule>(r))));
            api.MapGet("schedules/{id:long}", (long id, ScheduleServices s) => Json(s.GetScheduleAsync(id)));
            api.MapGet("schedules/{id:long}/entries", (long id, bool? filterExpired, ScheduleServices s) => Json(s.GetScheduleEntriesAsync(id, filterExpired ?? false)));
            api.MapGet("scheduleentries/{id:long}", (long id, ScheduleServices s) => Json(s.GetScheduleEntryAsync(id)));
            api.MapPost("scheduleentries", async (HttpRequest r, ScheduleServices s) => await Json(s.SaveScheduleEntryAsync(await Body<ScheduleEntry>(r))));

            api.MapGet("transport/messagecollections/bydataprovider", (long dataProvider, TransportServices s) => Json(s.GetMessageCollectionsForDataProviderAsync(dataProvider)));
            api.MapGet("transport/displaygroupcollections/bydataprovider", (long dataProvider, TransportServices s) => Json(s.GetMessageDisplayGroupCollectionsForDataProviderAsync(dataProvider)));
            api.MapGet("transport/messages/{id:long}", (long id, TransportServices s) => Json(s.GetMessageAsync(id)));
            api.MapPost("transport/messages", async (HttpRequest r, TransportServices s) => await Json(s.SaveMessageAsync(await Body<TransportMessageItem>(r))));
            api.MapGet("transport/displaygroups/{id:long}", (long id, TransportServices s) => Json(s.GetDisplayGroupAsync(id)));
            api.MapPost("transport/displaygroups", async (HttpRequest r, TransportServices s) => await Json(s.SaveDisplayGroupAsync(await Body<TransportMessageDisplayGroup>(r))));
            api.MapGet("transport/displaygroupcollections/{id:long}", (long id, TransportServices s) => Json(s.GetMessageDisplayGroupCollectionByIdAsync(id)));
            api.MapPost("transport/displaygroupcollections", async (HttpRequest r, TransportServices s) => await Json(s.SaveMessageDisplayGroupCollectionAsync(await Body<TransportMessageDisplayGroupCollection>(r))));
            api.MapGet("transport/displaygroupcollections/{id:long}/displaygroups", (long id, TransportServices s) => Json(s.GetMessageDisplayGroupCollectionDisplayGroupsAsync(id)));
            api.MapGet("transport/messagecollections", (long? accountGroup, TransportServices s) => Json(s.GetMessageCollectionsAsync(accountGroup)));
            api.MapPost("transport/messagecollections", async (HttpRequest r, TransportServices s) => await Json(s.SaveMessageCollectionAsync(await Body<TransportMessageCollection>(r))));
            api.MapGet("transport/messagecollections/{id:long}", (long id, TransportServices s) => Json(s.GetMessageCollectionByIdAsync(id)));
            api.MapDelete("transport/messagecollections/{id:long}", (long id, TransportServices s) => Json(s.DeleteMessageCollectionAsync(id)));
            api.MapGet("transport/messagecollections/{id:long}/messages", (long id, TransportServices s) => Json(s.GetMessageCollectionMessagesAsync(id)));

            api.MapGet("urgentmessages", (long displayId, UrgentMessageServices s) => Json(s.GetUrgentMessageForDisplayAsync(displayId)));
            api.MapPost("urgentmessages", async (HttpRequest r, UrgentMessageServices s) => await Json(s.SaveUrgentMessageAsync(await Body<UrgentMessageConfig>(r))));
            api.MapDelete("urgentmessages/{id:long}", (long id, UrgentMessageServices s) => Json(s.DeleteUrgentMessageAsync(id)));
            api.MapGet("urgentmessages/{id:long}", (long id, UrgentMessageServices s) => Json(s.GetUrgentMessageAsync(id)));
            api.MapGet("urgentmessages/{id:long}/fields", (long id, UrgentMessageServices s) => Json(s.GetUrgentMessageFieldsAsync(id)));
            api.MapGet("urgentmessagefields/{id:long}", (long id, UrgentMessageServices s) => Json(s.GetUrgentMessageFieldAsync(id)));

            // Weather data is read per clip from the weather API (WeatherApiUrl), not through here.
            api.MapGet("weather", () => Results.NotFound());
            api.MapGet("weather/cities/{id:long}", (long id, WeatherServices s) => Json(s.GetWeatherCityAsync(id)));
            api.MapPost("weather/cities", async (HttpRequest r, WeatherServices s) => await Json(s.SaveWeatherCityAsync(await Body<WeatherCity>(r))));
            api.MapGet("weather/provinces/{id:long}", (long id, WeatherServices s) => Json(s.GetWeatherProvinceAsync(id)));
            api.MapPost("weather/provinces", async (HttpRequest r, WeatherServices s) => await Json(s.SaveWeatherProvinceAsync(await Body<WeatherProvince>(r))));
            api.MapGet("weather/countries/{id:long}", (long id, WeatherServices s) => Json(s.GetWeatherCountryAsync(id)));
            api.MapPost("weather/countries", async (HttpRequest r, WeatherServices s) => await Json(s.SaveWeatherCountryAsync(await Body<WeatherCountry>(r))));
        }

        private static void MapSignals(RouteGroupBuilder api)
        {
            api.MapGet("signals/entityupdates", async (long? playerId, long? ticks, long? ticksSince2020, HttpContext context, PlayersServices s) =>
            {
                // The verification time is taken before reading, so nothing saved meanwhile is missed
                // by the next call that passes it back.
                var list = new EntityUpdatesList();
                list.SetVerificationTime(DateTimeOffset.UtcNow);
                DateTimeOffset? since = ticksSince2020 != null ? new DateTimeOffset(EntityUpdate.ConvertFromTicksFrom2020(ticksSince2020.Value), TimeSpan.Zero)
                    : ticks != null ? new DateTimeOffset(ticks.Value, TimeSpan.Zero) : null;
                list.EntityUpdates = (await s.GetLastEntityUpdatesForPlayerAsync(playerId ?? PlayerOf(context), since).ConfigureAwait(false)).ToList();
                return Results.Text(JsonConvert.SerializeObject(list), "application/json");
            });
            api.MapGet("signals/updates", async (long? playerId, long? ticks, long? ticksSince2020, HttpContext context, PlayersServices s) =>
            {
                DateTimeOffset? since = ticksSince2020 != null ? new DateTimeOffset(EntityUpdate.ConvertFromTicksFrom2020(ticksSince2020.Value), TimeSpan.Zero)
                    : ticks != null ? new DateTimeOffset(ticks.Value, TimeSpan.Zero) : null;
                return await Json(s.GetLastEntityUpdatesForPlayerAsync(playerId ?? PlayerOf(context), since));
            });
            api.MapPost("signals/updates", async (HttpRequest r, IUpdateSignalNotifierService signals) =>
            {
                var u = await Body<EntityUpdateWithListOfIds>(r);
                return await Done(signals.SendSignalAsync(u.ListOfIds, u.Name, u.Identifier, u.ParentName, u.ParentIdentifier, u.LastUpdate, u.Related));
            });
            api.MapPost("signals/update", async (HttpRequest r, IUpdateNotifierService notifier, RequestIdentity identity) =>
            {
                var u = await Body<EntityUpdate>(r);
                return await Done(notifier.UpdateEntityAsync(u.Name, u.Identifier, u.ParentName, u.ParentIdentifier, identity.Identity, u.Content, u.Operation, u.LastUpdate));
            });
            api.MapPost("signals/maintenance", (double? seconds, IUpdateSignalNotifierService signals) => Done(signals.SendMaintenanceSignalAsync(TimeSpan.FromSeconds(seconds ?? 0))));
            api.MapPost("signals/playerinforequest", (long? playerId, bool? requestFullResolutionScreenshot, HttpContext context, IUpdateSignalNotifierService signals) =>
                Done(signals.SendPlayerInfoRequest(playerId ?? PlayerOf(context), requestFullResolutionScreenshot ?? false)));
        }
    }
}
