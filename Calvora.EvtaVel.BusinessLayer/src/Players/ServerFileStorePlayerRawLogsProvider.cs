/*
 * Lists and opens raw player log files stored in the LogFiles container of a file store.
 * GetRawLogsReferencesForPlayer walks the files under players/{playerId}/ and yields a reference
 * only for names shaped {type}/{yyyyMMdd}.txt, where the type is in LOG_FILE_TYPES and the date
 * lies in the requested range. Each reference's Path is relative to the container, so it can be
 * passed back to GetRawLogContent, which opens the same container and returns the file's stream.
 */
namespace Calvora.EvtaVel.BusinessLayer.Players;

using Calvora.ServerFileStore;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;


/// <summary>
/// Provider que lista logs de player guardados em <c>players/{playerId}/</c> do LogFiles via FileStore.
/// Consiste lazy: lista via <c>IFileStoreFile.GetFilesAsync()</c> e filtra em runtime,
/// sem materializar in-memory. Abre conteúdo via <c>IFileStoreFile.GetStreamAsync()</c> quando pedido.
/// </summary>
public class ServerFileStorePlayerRawLogsProvider : IPlayerRawLogsProvider {
    /// <summary>Tipos de log reconhecidos. Para fora destes valores, ficheiros podem existir mas não são expostos.</summary>
    public const string LOG_FILE_TYPE_ICLIENT = "IClient";
    public const string LOG_FILE_TYPE_IPLAYER = "IPlayer";
    public const string LOG_FILE_TYPE_IWATCH = "IWatch";
    public const string LOG_FILE_TYPE_PLAYER_HEALTH = "PlayerHealth";
    public const string LOG_FILE_TYPE_ICLIENT_HTTP = "IClient-HTTP";
    public const string LOG_FILE_TYPE_IWATCH_HTTP = "IWatch-HTTP";
    public const string LOG_FILE_TYPE_ANALYTICS = "Analytics";
    public const string LOG_FILE_TYPE_DISPLAY_MONITORING = "DisplayMonitoring";
    public const string LOG_FILE_TYPE_STATISTICS = "Statistics";
    public const string LOG_FILE_TYPE_TELDEVO_STATISTICS = "TeldevoStatistics";
    public const string LOG_FILE_TYPE_HTTP = "Http";
    public const string LOG_FILE_TYPE_DCMS = "Dcms";

    /// <summary>
    /// Whitelist checked with ordinal, case-sensitive comparison; a new type constant has no effect
    /// until it is also listed here.
    /// </summary>
    internal static readonly string[] LOG_FILE_TYPES = new[] {
        LOG_FILE_TYPE_ICLIENT,
        LOG_FILE_TYPE_IPLAYER,
        LOG_FILE_TYPE_IWATCH,
        LOG_FILE_TYPE_PLAYER_HEALTH,
        LOG_FILE_TYPE_ICLIENT_HTTP,
        LOG_FILE_TYPE_IWATCH_HTTP,
        LOG_FILE_TYPE_ANALYTICS,
        LOG_FILE_TYPE_DISPLAY_MONITORING,
        LOG_FILE_TYPE_STATISTICS,
        LOG_FILE_TYPE_TELDEVO_STATISTICS,
        LOG_FILE_TYPE_HTTP,
        LOG_FILE_TYPE_DCMS
    };

    private readonly IFileStoreManager fileStoreManager;

    public ServerFileStorePlayerRawLogsProvider(IFileStoreManager fileStoreManager) {
        this.fileStoreManager = fileStoreManager;
    }

    /// <summary>
    /// Yields lazily, so the store is queried only once enumeration starts. from is inclusive and
    /// to exclusive, so passing to as from plus one day yields only that day's files. A missing
    /// LogFiles container yields nothing.
    /// </summary>
    public async IAsyncEnumerable<PlayerRawLogReference> GetRawLogsReferencesForPlayer(
        long playerId, DateOnly from, DateOnly to) {
        var container = await this.fileStoreManager
            .GetContainerByName(FileStoreBaseContainersName.LogFiles)
            .ConfigureAwait(false);

        if (container == null) {
            yield break;
        }

        var subContainer = await container
            .GetSubContainerAsync($"players/{playerId}/")
            .ConfigureAwait(false);

        await foreach (var file in subContainer.GetFilesAsync(true).ConfigureAwait(false)) {
            // Splits at the first '/', e.g. "IClient/yyyyMMdd.txt" gives subfolder "IClient";
            // deeper names keep extra slashes in fileName and then fail the date parse.
            var lastSlash = file.FileName.IndexOf('/');
            if (lastSlash < 0) {
                continue;
            }

            var subFolder = file.FileName[..lastSlash];
            if (!Array.Exists(LOG_FILE_TYPES, t => string.Equals(t, subFolder, StringComparison.Ordinal))) {
                continue;
            }

            var fileName = file.FileName[(lastSlash + 1)..];
            if (!fileName.EndsWith(".txt", StringComparison.OrdinalIgnoreCase)) {
                continue;
            }

            // Drops the four characters of ".txt"; what remains must be exactly a yyyyMMdd date,
            // so any extra suffix skips the file.
            var dateStr = fileName[..^4];
            if (!DateOnly.TryParseExact(dateStr, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var dt)) {
                continue;
            }

            if (dt < from || dt >= to) {
                continue;
            }

            // Path re-adds the player prefix, making it relative to the LogFiles container as
            // GetRawLogContent expects.
            yield return new PlayerRawLogReference {
                Date = dt,
                FileSize = file.FileSize,
                FileName = file.FileName,
                Path = $"players/{playerId}/{file.FileName}"
            };
        }
    }

    /// <summary>
    /// Expects a container-relative path such as a reference's Path, and returns null instead of
    /// throwing when the container or the file is missing.
    /// </summary>
    public async Task<Stream> GetRawLogContent(string path) {
        var container = await this.fileStoreManager
            .GetContainerByName(FileStoreBaseContainersName.LogFiles)
            .ConfigureAwait(false);

        if (container == null) {
            return null;
        }

        var file = await container.GetFileAsync(path, true).ConfigureAwait(false);
        if (file == null) {
            return null;
        }

        return await file.GetStreamAsync().ConfigureAwait(false);
    }
}
