/*
 * Streams a player's HTTP log entries for a time window by reading one space-delimited text file
 * per calendar day from the log files container. The file store manager passed to the constructor
 * supplies that container. Each day's path is built from the player id and the date, and days with
 * no file are skipped. Each row with at least eight fields is parsed and filtered by its start
 * time. Rows that fail to parse or fall outside the window are dropped, and entries are yielded
 * lazily as each file is read.
 */
using Calvora.ServerFileStore;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Calvora.EvtaVel.BusinessLayer.Players;

public class ServerFileStorePlayerHttpLogsProvider : IPlayerHttpLogsProvider
{
    public const string LOG_FILE_TYPE = "Http";
    private readonly IFileStoreManager fileStoreManager;

    public ServerFileStorePlayerHttpLogsProvider(IFileStoreManager fileStoreManager)
    {
        this.fileStoreManager = fileStoreManager;
    }

    public async IAsyncEnumerable<PlayerHttpLog> GetHttpLogsForPlayer(long playerId, System.DateTime from, System.DateTime to)
    {
        // When the container is not found, the sequence ends without yielding anything.
        IFileStoreContainer? logFilesContainer = await fileStoreManager.GetContainerByName(FileStoreBaseContainersName.LogFiles).ConfigureAwait(false);
        if (logFilesContainer is null)
        {
            yield break;
        }

        // Starting at midnight means the first, partial day's file is still read. For example,
        // from 15:00 on day 1 to midnight of day 3 reads the files for days 1 and 2 only.
        var date = from.Date;
        while (date < to)
        {
            var logFilePath = $"players/{playerId}/{LOG_FILE_TYPE}/{date.ToString("yyyyMMdd")}.txt";
            var file = await logFilesContainer.GetFileAsync(logFilePath, true).ConfigureAwait(false);
            if (file is null)
            {
                date = date.AddDays(1);
                continue;
            }
            await file.LoadPropertiesAsync();
            using var fileReader = new StreamReader(await file.GetStreamAsync().ConfigureAwait(false), Encoding.UTF8);
            // With an empty whitespace set, no spaces are trimmed, so the single-space delimiter
            // alone splits the fields.
            using var csvReader = new CsvHelper.CsvReader(fileReader, new CsvHelper.Configuration.CsvConfiguration(CultureInfo.InvariantCulture)
            {
                Delimiter = " ",
                WhiteSpaceChars = System.Array.Empty<char>(),
                Encoding = Encoding.UTF8
            });

            while (csvReader.Read())
            {
                // Fields 0 to 7 are read below, so shorter rows are skipped.
                if (csvReader.Parser.Count < 8)
                {
                    continue;
                }
                var startField = csvReader.GetField(0);
                var endField = csvReader.GetField(1);
                var durationField=csvReader.GetField(2);
                // Only the start time is checked against the half-open window [from, to). The end
                // time is parsed but not compared.
                if (!System.DateTimeOffset.TryParse(startField, out var start) ||
                    !System.DateTimeOffset.TryParse(endField, out var end) ||
                    start < from ||
                    start >= to ||
                    string.IsNullOrEmpty(durationField) ||
                    !int.TryParse(durationField, out var duration) ||
                    !long.TryParse(csvReader.GetField(3), out var responseSize) ||
                    !long.TryParse(csvReader.GetField(4), out var requestSize) ||
                    !int.TryParse(csvReader.GetField(5), out var httpStatusCodeId)
                   )
                {
                    continue;
                }

                yield return new PlayerHttpLog()
                {
                    Start = start,
                    End = end,
                    Duration = System.TimeSpan.FromMilliseconds(duration),
                    ResponseSize = responseSize,
                    RequestSize = requestSize,
                    StatusCode = (System.Net.HttpStatusCode)httpStatusCodeId,
                    Method = csvReader.GetField(6),
                    Url = csvReader.GetField(7)
                };
            }
            // The readers are disposed at the end of each loop pass, before the next day's file is
            // opened.
            date = date.AddDays(1);
        }
    }
}
