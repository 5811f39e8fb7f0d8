/*
 * Wraps the generated Players, Displays, Schedules and Alerts API clients, which all share one
 * injected HttpClient, to fetch and send data for the player whose id is in PlayerId. The getters
 * follow one pattern. They call the server, mark the connection online and save the result to the
 * cache provider. On failure they mark it offline, read the cached copy when allowsCache permits,
 * and log through HandleException. The send methods log failures rather than rethrow them, except
 * SendAlertsAsync. IsOffline is shared state that every call can flip.
 */
using Calvora.Api.Client;
using Calvora.EvtaVel.Alerts;
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Iwatch.Commands;
using Calvora.EvtaVel.Iwatch.Core.Caching;
using Calvora.EvtaVel.Iwatch.ServerAccess;
using Calvora.EvtaVel.Iwatch.Utils;
using Calvora.EvtaVel.Products.Player;
using Calvora.EvtaVel.Products.Player.Alerts;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iwatch.Core;

internal class ApiServerAccess : IServerAccess
{
    /// <summary>
    /// Applied as OverrideContentEncoding on ClientWithGzipBody only, telling the server that the
    /// request body is gzip-compressed.
    /// </summary>
    private const string CONTENT_ENCODING_GZIP = "gzip";
    private string serverAccessUrl;
    private readonly ILogger logger;

    private HttpClient? HttpClient { get; set; }

    private PlayersClient? Client { get; set; }
    /// <summary>
    /// Same URL and HttpClient as Client, differing only in the content encoding override. Only
    /// SendLogFileAsync uses it, and that method compresses its body before sending.
    /// </summary>
    private PlayersClient? ClientWithGzipBody { get; set; }

    private DisplaysClient? DisplaysClient { get; set; }

    private SchedulesClient? SchedulesClient { get; set; }
    private AlertsClient? alertsClient;

    public string BaseUrl { get; }

    private ICacheProvider CacheProvider { get; }

    /// <summary>
    /// Passed as the player id to every player-scoped request. It holds 0 until someone sets it.
    /// </summary>
    public long PlayerId { get; set; }

    private readonly Calvora.Identity.ITokenProvider tokenProvider;

    /// <summary>
    /// Re-stamped on every assignment of true, so after repeated failures it holds the time of the
    /// latest failure. Setting IsOffline back to false leaves it unchanged.
    /// </summary>
    private DateTimeOffset _OfflineSince = DateTimeOffset.MinValue;
    private bool _IsOffline;
    public bool IsOffline
    {
        get => _IsOffline;
        private set
        {
            _IsOffline = value;

            if (value)
            {
                _OfflineSince = DateTimeOffset.Now;
            }
        }
    }

    /// <summary>
    /// Taken straight from the token provider; this class never computes it.
    /// </summary>
    public TimeSpan? TimeDifference => tokenProvider.TimeDifference;

    /// <summary>
    /// Create a new IServerAccess object.
    /// </summary>
    /// <param name="httpClient">The HttpClient used for the API calls.</param>
    /// <param name="serverAccessUrl">The base URL of the server API.</param>
    /// <param name="logger">The logger.</param>
    /// <param name="cacheProvider">The cache used when the server can't be reached.</param>
    /// <param name="tokenProvider">The token provider.</param>
    public ApiServerAccess(HttpClient httpClient,
                           string serverAccessUrl, ILogger logger, ICacheProvider cacheProvider, Calvora.Identity.ITokenProvider tokenProvider)
    {
        this.serverAccessUrl = serverAccessUrl;
        this.logger = logger;
        CacheProvider = cacheProvider;
        HttpClient = httpClient;
        BaseUrl = serverAccessUrl;
        Client = new PlayersClient(serverAccessUrl, httpClient);
        ClientWithGzipBody = new PlayersClient(serverAccessUrl, httpClient) { OverrideContentEncoding = CONTENT_ENCODING_GZIP };
        DisplaysClient = new DisplaysClient(serverAccessUrl, httpClient);
        SchedulesClient = new SchedulesClient(serverAccessUrl, httpClient);
        alertsClient = new AlertsClient(serverAccessUrl, httpClient);
        this.tokenProvider = tokenProvider;
    }

    #region Exception handling

    /// <summary>
    /// Matches on the exception type's simple name as a string, so any type whose name is not
    /// listed falls to the default branch. It only logs, at Information level, and never rethrows.
    /// Each caller decides whether to fall back, swallow or throw.
    /// </summary>
    private void HandleException(Exception e, string context)
    {
        switch (e.GetType().Name)
        {
            case "EndpointNotFoundException":
                logger.LogInformation("EndpointNotFoundException on " + context);
                break;
            case "TimeoutException":
                logger.LogInformation("The call to the webservice has timed out: " + context);
                break;
            case "FaultException":
                logger.LogInformation("FaultException on " + context + ": " + e.Message);
                break;
            default:
                logger.LogInformation(e.GetType().Name + " on " + context + ": " + e.Message);
                break;
        }
    }

    #endregion Exception handling

    /// <summary>
    /// Get the display on/off schedule of the player, including its entries.
    /// </summary>
    /// <returns>Returns the schedule with its entries</returns>
    public async Task<PlayerDisplayOnOffSchedule?> GetPlayerDisplayOnOffScheduleAsync(bool allowsCache = true)
    {
        PlayerDisplayOnOffSchedule? schedule = null;
        try
        {
            // The schedule and its entries come from two requests. An exception from either one,
            // including the entries call on schedule.Id, leads into the cache fallback below.
            schedule = await Client!.GetPlayerDisplayOnOffScheduleAsync(PlayerId).ConfigureAwait(false);
            if (schedule != null)
            {
                var p = await SchedulesClient!.GetScheduleEntriesAsync(schedule.Id, true).ConfigureAwait(false);
                schedule.Entries.AddRange(p);
            }

            IsOffline = false;
            if (CacheProvider != null)
            {
                CacheProvider.SaveDisplayOnOffSchedule(schedule!);
            }
        }
        catch (Exception e)
        {
            // Unlike the other getters, this one rethrows when nothing usable remains. For
            // example, with allowsCache false the schedule stays null after a failure, so the
            // original exception propagates with its stack trace after being logged.
            IsOffline = true;
            if (CacheProvider != null && allowsCache)
            {
                // Get the schedule from cache
                schedule = CacheProvider.GetDisplayOnOffSchedule();
            }

            HandleException(e, "GetPlayerDisplayOnOffScheduleAsync");

            if (schedule == null)
            {
                // Not able to get the schedule, so throw an exception
                throw;
            }
        }
        return schedule;
    }

    /// <summary>
    /// Get all (open) commands available for the given player.
    /// </summary>
    /// <returns>A List with all the commands available</returns>
    public async Task<List<PlayerCommand>?> GetAllCommandsForPlayerAsync(
        DateTimeOffset lastUpdate,
        bool allowsCache = true)
    {
        // Returns null when the request fails and the cache is disallowed or absent. A successful
        // result replaces the cached commands wholesale.
        List<PlayerCommand>? list = null;
        try
        {
            list = await Client!.GetPlayercommandsAsync(PlayerId, true, false).ConfigureAwait(false);

            IsOffline = false;
            if (CacheProvider != null)
            {
                CacheProvider.SaveCommands(list);
            }
        }
        catch (Exception e)
        {
            IsOffline = true;
            if (CacheProvider != null && allowsCache)
            {
                list = CacheProvider.GetCommands();
            }
            HandleException(e, "GetAllCommandsForPlayerAsync");
        }

        return list;
    }

    /// <summary>
    /// Get all displays that are connected to a player.
    /// </summary>
    /// <returns>List with all the displays</returns>
    public async Task<ReadOnlyCollection<DisplayDefinition>?> GetDisplaysForPlayerAsync(bool allowsCache = true)
    {
        // Only CalvoraApiException and HttpRequestException count as going offline and allow the
        // cache fallback. Any other exception is logged and the method returns null, with
        // IsOffline untouched.
        var returnCache = false;
        ReadOnlyCollection<DisplayDefinition>? list = null;
        try
        {
            var result = await DisplaysClient!.GetPlayerDisplaysAsync(PlayerId).ConfigureAwait(false);
            if (CacheProvider != null)
            {
                // The cache keeps only active displays, while the caller gets every display. For
                // example, if the server returns three displays and one is inactive, online
                // callers see three but an offline fallback later yields two. If saving throws,
                // the general catch returns null because list is not yet assigned.
                CacheProvider.SaveDisplays(new List<DisplayDefinition>(result.Where(d => d.Active)));
            }
            list = result.AsReadOnly();
            IsOffline = false;
        }
        catch (CalvoraApiException ex)
        {
            IsOffline = true;
            returnCache = true;
            HandleException(ex, "GetDisplaysForPlayerAsync");
        }
        catch (HttpRequestException httpex)
        {
            IsOffline = true;
            returnCache = true;
            HandleException(httpex, "GetDisplaysForPlayerAsync");
        }
        catch (Exception exception)
        {
            HandleException(exception, "GetDisplaysForPlayerAsync");
        }
        // Runs after the catch blocks, so the cached list replaces the null only for the two
        // offline exception types.
        if (returnCache && CacheProvider != null && allowsCache)
        {
            list = CacheProvider.GetDisplays().AsReadOnly();
        }
        return list;
    }

    /// <summary>
    /// Get the configured iwatch player config for the current player.
    /// </summary>
    /// <returns>A IwatchPlayerConfig object with the config for the current player</returns>
    public async Task<IwatchPlayerConfig?> GetIwatchPlayerConfigForPlayerAsync(bool allowsCache = true)
    {
        IwatchPlayerConfig? iwatchPlayerConfig = null;
        try
        {
            iwatchPlayerConfig = await Client!.GetPlayerIwatchConfigAsync(PlayerId).ConfigureAwait(false);

            IsOffline = false;
            if (CacheProvider != null)
            {
                CacheProvider.SaveConfiguration(iwatchPlayerConfig);
            }
        }
        catch (Exception e)
        {
            IsOffline = true;
            if (CacheProvider != null && allowsCache)
            {
                iwatchPlayerConfig = CacheProvider.GetConfiguration();
            }
            HandleException(e, "GetIwatchPlayerConfigForPlayerAsync");
        }
        return iwatchPlayerConfig;
    }

    /// <summary>
    /// Follows the same fetch, cache and fallback pattern as the other getters, but against the
    /// alerts client. It returns null when the request fails and no cached thresholds are
    /// available.
    /// </summary>
    public async Task<List<ThresholdsConfigurationThreshold>?> GetAlertThresholdsForPlayerAsync(bool allowsCache = true)
    {
        List<ThresholdsConfigurationThreshold>? thresholds = null;
        try
        {
            thresholds = await alertsClient!.GetThresholdsAsync(PlayerId).ConfigureAwait(false);

            IsOffline = false;
            if (CacheProvider != null)
            {
                CacheProvider.SaveAlertThresholds(thresholds);
            }
        }
        catch (Exception e)
        {
            IsOffline = true;
            if (CacheProvider != null && allowsCache)
            {
                thresholds = CacheProvider.GetAlertThresholds();
            }
            HandleException(e, "GetAlertThresholdsForPlayerAsync");
        }

        return thresholds;
    }

    /// <summary>
    /// Send the supplied stream as a screenshot.
    /// </summary>
    /// <param name="content">Stream with <c>content</c> from a postback</param>
    /// <param name="fileExtension">Extension of the file. This extension is added to the stored filename.</param>
    /// <param name="onDemand">Flag to inidicate if the screenshot is requested on demand.</param>
    public async Task SendScreenShotAsync(Stream content, string fileExtension,
                                          long? displayId = null, byte[]? hash = null, bool onDemand = false)
    {
        try
        {
            // The stream is sent as a single form file from its current position. The timestamp is
            // the local send time, not when the screenshot was taken, and playStatus is always
            // sent as 0.
            await Client!
                .SavePlayerDisplayScreenshotFormAsync(
                    new List<FileParameter> { new(content) },
                    PlayerId,
                    displayId: displayId,
                    timeStamp: DateTimeOffset.Now,
                    extension: fileExtension,
                    playStatus: 0,
                    hash: hash, onDemand: onDemand)
                .ConfigureAwait(false);
            IsOffline = false;
        }
        catch (CalvoraApiException ex)
        {
            // Only API exceptions mark the player offline. Any other failure is logged, leaves
            // IsOffline as it was, and is swallowed, so the caller cannot tell the upload failed.
            IsOffline = true;
            HandleException(ex, "SendScreenShotAsync");
        }
        catch (Exception e)
        {
            HandleException(e, "SendScreenShotAsync");
        }
    }

    /// <summary>
    /// Send PlayerHealth.
    /// </summary>
    /// <param name="playerHealth">The playerHealth</param>
    public async Task SendPlayerHealthAsync(PlayerHealth playerHealth)
    {
        try
        {
            await Client!.PostPlayerHealthAsync(PlayerId, playerHealth).ConfigureAwait(false);
            IsOffline = false;
        }
        catch (CalvoraApiException ex)
        {
            IsOffline = true;
            HandleException(ex, "SendPlayerHealthAsync");
        }
        catch (Exception ex2)
        {
            HandleException(ex2, "SendPlayerHealthAsync");
        }
    }

    /// <summary>
    /// Send PlayerSpecs.
    /// </summary>
    /// <param name="playerAdvanceDetails">The player specs</param>
    public async Task SendPlayerSpecsAsync(PlayerAdvanceDetails playerAdvanceDetails)
    {
        try
        {
            // Overwrites the id on the caller's object so the body matches the player id in the
            // request route. The caller's instance is changed as a side effect.
            playerAdvanceDetails.Id = PlayerId;
            await Client!.SaveSystemSpecsAsync(PlayerId, playerAdvanceDetails).ConfigureAwait(false);
            IsOffline = false;
        }
        catch (CalvoraApiException ex)
        {
            IsOffline = true;
            HandleException(ex, "SendPlayerHealthAsync");
        }
        catch (Exception ex2)
        {
            HandleException(ex2, "SendPlayerHealthAsync");
        }
    }

    /// <summary>
    /// Send a commandresult to the server.
    /// </summary>
    /// <param name="result">The result to send.</param>
    public async Task SendCommandResultAsync(IwatchCommandResult result, IWatchCommand command)
    {
        try
        {
            await Client!.PostPlayercommandResultAsync(command.Id, result, command.CommandState).ConfigureAwait(false);
            // Set only after the server accepted the result. On any failure Synced keeps its
            // previous value, which lets the caller find results that still need sending.
            result.Synced = true;
            IsOffline = false;
        }
        catch (CalvoraApiException ex)
        {
            IsOffline = true;
            HandleException(ex, "SendCommandResultAsync");
        }
        catch (Exception e)
        {
            HandleException(e, "SendCommandResultAsync");
        }
    }

    public async Task SendLogFilesAsync(Stream stream)
    {
        try
        {
            // The stream is wrapped unchanged and not compressed here, unlike SendLogFileAsync.
            await Client!.SaveLogFilesAsync(PlayerId, new FileParameter(stream)).ConfigureAwait(false);
            IsOffline = false;
        }
        catch (CalvoraApiException ex)
        {
            IsOffline = true;
            HandleException(ex, "SendLogFilesAsync");
        }
        catch (Exception e)
        {
            HandleException(e, "SendLogFilesAsync");
        }
    }

    public async Task SendDisplayMonitoringValuesAsync(DisplayMonitoringValues values)
    {
        try
        {
            // The values carry their own target and no PlayerId is sent. A success does not reset
            // IsOffline to false, unlike the other send methods.
            await DisplaysClient!.PostDisplayMonitoringValuesAsync(values).ConfigureAwait(false);
        }
        catch (CalvoraApiException ex)
        {
            IsOffline = true;
            HandleException(ex, "SendDisplayMonitoringValuesAsync");
        }
        catch (Exception e)
        {
            HandleException(e, "SendDisplayMonitoringValuesAsync");
        }
    }

    /// <summary>
    /// Returns true only when the upload completed. Every failure is logged and yields false, and
    /// only API exceptions also mark the player offline.
    /// </summary>
    public async Task<bool> SendLogFileAsync(Stream stream, string type, DateOnly date)
    {
        try
        {
            using MemoryStream memoryStream = new();

            // leaveOpen is true so that disposing the gzip stream writes the final compressed
            // block and footer without closing memoryStream. This inner block must end before the
            // rewind and send below, or the body would be incomplete gzip.
            using (GZipStream gzipStream = new(memoryStream, CompressionLevel.Fastest, true))
            {
                // A synchronous copy that reads from the caller's current stream position to its
                // end. The whole compressed file is held in memory.
                stream.CopyTo(gzipStream);
            }

            // Rewinds to the start, since writing left the position at the end and the client
            // would otherwise send an empty body.
            memoryStream.Position = 0;

            // The date goes out as eight digits, year then month then day, through the client that
            // declares gzip content encoding.
            await ClientWithGzipBody!.SaveLogFileAsync(PlayerId, type, date.ToString("yyyyMMdd"), memoryStream).ConfigureAwait(false);
            return true;
        }
        catch (CalvoraApiException ex)
        {
            IsOffline = true;
            HandleException(ex, "SendLogFileAsync");
        }
        catch (Exception e)
        {
            HandleException(e, "SendLogFileAsync");
        }
        return false;
    }

    /// <summary>
    /// The only send method that lets failures reach the caller. API exceptions mark the player
    /// offline and are rethrown, other exceptions propagate untouched, and success does not clear
    /// IsOffline.
    /// </summary>
    public async Task SendAlertsAsync(AlertPayload alerts)
    {
        try
        {
            await Client!.SavePlayerAlertsAsync(PlayerId, alerts).ConfigureAwait(false);
        }
        catch (CalvoraApiException)
        {
            IsOffline = true;
            throw;
        }
    }

    /// <summary>
    /// Disposes the HttpClient passed to the constructor, which every API client here shares.
    /// Client is cleared, while the other client properties keep their references to that disposed
    /// HttpClient.
    /// </summary>
    public void Dispose()
    {
        if (Client != null)
        {
            Client = null;
        }
        if (HttpClient != null)
        {
            HttpClient.Dispose();
            HttpClient = null;
        }
    }

}
