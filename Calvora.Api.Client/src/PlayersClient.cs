/*
 * Links a player to the server in both directions. It reads the player's definition, display
 * on/off schedule, commands and watch config, and it uploads health, system specs, command
 * results, screenshots, logs and alerts. Reads go through Get. Model uploads go through Post with
 * the model as the body, and file uploads go through Post with a body built by Form from
 * FileParameter objects. Each upload uses Post<object> exposed as a plain Task, so callers learn
 * only that it finished.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.Products.Player;
using Calvora.EvtaVel.Products.Player.Alerts;

namespace Calvora.Api.Client
{
    public interface IPlayersClient
    {
        Task<PlayerDefinition> GetPlayerAsync(long id, CancellationToken cancellationToken = default);
        Task<PlayerDisplayOnOffSchedule> GetPlayerDisplayOnOffScheduleAsync(long id, CancellationToken cancellationToken = default);
        Task<List<PlayerCommand>> GetPlayercommandsAsync(long id, bool? onlyOpen = null, bool? includeResults = null, CancellationToken cancellationToken = default);
        Task<IwatchPlayerConfig> GetPlayerIwatchConfigAsync(long id, CancellationToken cancellationToken = default);
        Task SavePlayerDisplayScreenshotFormAsync(IEnumerable<FileParameter> files, long id, long? displayId = null, DateTimeOffset? timeStamp = null, string extension = null, int? playStatus = null, byte[] hash = null, bool? onDemand = null, CancellationToken cancellationToken = default);
        Task PostPlayerHealthAsync(long id, PlayerHealth health, CancellationToken cancellationToken = default);
        Task SaveSystemSpecsAsync(long id, PlayerAdvanceDetails specs, CancellationToken cancellationToken = default);
        Task PostPlayercommandResultAsync(long id, PlayerCommandResult result, PlayerCommandState? state = null, CancellationToken cancellationToken = default);
        Task SaveLogFilesAsync(long id, FileParameter file, CancellationToken cancellationToken = default);
        Task SaveLogFileAsync(long id, string type, string date, Stream body, CancellationToken cancellationToken = default);
        Task SavePlayerAlertsAsync(long id, AlertPayload alerts, CancellationToken cancellationToken = default);
    }

    public class PlayersClient : ApiClientBase, IPlayersClient
    {
        public PlayersClient(string baseUrl, HttpClient httpClient) : base(baseUrl, httpClient) { }

        public Task<PlayerDefinition> GetPlayerAsync(long id, CancellationToken cancellationToken = default) => Get<PlayerDefinition>($"api/players/{id}", cancellationToken);
        public Task<PlayerDisplayOnOffSchedule> GetPlayerDisplayOnOffScheduleAsync(long id, CancellationToken cancellationToken = default) => Get<PlayerDisplayOnOffSchedule>($"api/players/{id}/displayonoffschedule", cancellationToken);
        /// <summary>
        /// Both flags are optional, and a null flag is interpolated as empty. With id 3, onlyOpen
        /// true and includeResults null, the path is
        /// api/players/3/commands?onlyOpen=True&amp;includeResults=.
        /// </summary>
        public Task<List<PlayerCommand>> GetPlayercommandsAsync(long id, bool? onlyOpen = null, bool? includeResults = null, CancellationToken cancellationToken = default) => Get<List<PlayerCommand>>($"api/players/{id}/commands?onlyOpen={onlyOpen}&includeResults={includeResults}", cancellationToken);
        public Task<IwatchPlayerConfig> GetPlayerIwatchConfigAsync(long id, CancellationToken cancellationToken = default) => Get<IwatchPlayerConfig>($"api/players/{id}/iwatchconfig", cancellationToken);
        /// <summary>
        /// The files go in the body under the form name files. The other details travel in the
        /// query string, where each null value is sent as an empty parameter.
        /// </summary>
        public Task SavePlayerDisplayScreenshotFormAsync(IEnumerable<FileParameter> files, long id, long? displayId = null, DateTimeOffset? timeStamp = null, string extension = null, int? playStatus = null, byte[] hash = null, bool? onDemand = null, CancellationToken cancellationToken = default) => Post<object>($"api/players/{id}/screenshots?displayId={displayId}&timeStamp={timeStamp}&extension={extension}&playStatus={playStatus}&hash={hash}&onDemand={onDemand}", Form("files", files), cancellationToken);
        public Task PostPlayerHealthAsync(long id, PlayerHealth health, CancellationToken cancellationToken = default) => Post<object>($"api/players/{id}/health", health, cancellationToken);
        public Task SaveSystemSpecsAsync(long id, PlayerAdvanceDetails specs, CancellationToken cancellationToken = default) => Post<object>($"api/players/{id}/specs", specs, cancellationToken);
        /// <summary>
        /// The id here is a command id under the playercommands root, not a player id. A null state
        /// is sent as state= with no value, and a set state is written in its ToString form.
        /// </summary>
        public Task PostPlayercommandResultAsync(long id, PlayerCommandResult result, PlayerCommandState? state = null, CancellationToken cancellationToken = default) => Post<object>($"api/playercommands/{id}/result?state={state}", result, cancellationToken);
        /// <summary>
        /// Wraps the single file in a one-element array so it can use the same Form helper as
        /// screenshots, under the form name file rather than files.
        /// </summary>
        public Task SaveLogFilesAsync(long id, FileParameter file, CancellationToken cancellationToken = default) => Post<object>($"api/players/{id}/logfiles", Form("file", new[] { file }), cancellationToken);
        /// <summary>
        /// Sends the raw stream itself as the body instead of a form. The type and date are taken
        /// as given and become path segments.
        /// </summary>
        public Task SaveLogFileAsync(long id, string type, string date, Stream body, CancellationToken cancellationToken = default) => Post<object>($"api/players/{id}/logfiles/{type}/{date}", body, cancellationToken);
        public Task SavePlayerAlertsAsync(long id, AlertPayload alerts, CancellationToken cancellationToken = default) => Post<object>($"api/players/{id}/alerts", alerts, cancellationToken);
    }
}
