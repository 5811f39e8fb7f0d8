/*
 * Streams proof-of-play events for one player by reading the player's daily analytics log files
 * from the server file store. It walks one calendar day at a time and builds a file path from the
 * player id and the date. It parses each CSV row and yields an event only when the row's timestamp
 * lies inside the requested range and its first five fields all parse. The results come back
 * lazily as an async stream, so files are opened only as the caller enumerates. A missing
 * container ends the stream empty, and a missing day file is skipped.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using CsvHelper;
using CsvHelper.Configuration;
using Calvora.Common.Logging;
using Calvora.ServerFileStore;

namespace Calvora.EvtaVel.BusinessLayer.ProofOfPlay
{
    public class ServerFileStoreProofOfPlayProvider : IProofOfPlayProvider
    {
        public const string LOG_FILE_TYPE = "Analytics";

        private readonly IFileStoreManager fileStoreManager;

        public ServerFileStoreProofOfPlayProvider(IFileStoreManager fileStoreManager)
        {
            this.fileStoreManager = fileStoreManager;
        }

        /// <summary>
        /// The range is half-open: `from` is inclusive and `to` is exclusive.
        /// </summary>
        public async IAsyncEnumerable<ProofOfPlayEvent> GetProofOfPlayForPlayer(long playerId, DateTime from, DateTime to)
        {
            var playerContainer = await fileStoreManager.GetContainerByName(FileStoreBaseContainersName.LogFiles).ConfigureAwait(false);
            if (playerContainer is null)
            {
                yield break;
            }

            // Starting at midnight of `from` ensures the first partial day's file is read. For
            // example, if `from` is 10:00 on one day and `to` is midnight two days later, exactly
            // two day files are opened.
            for (DateTime currentDate = from.Date; currentDate < to; currentDate = currentDate.AddDays(1))
            {
                var logFileName = $"players/{playerId}/{LOG_FILE_TYPE}/{currentDate.ToString("yyyyMMdd")}.txt";
                var logFile = await playerContainer.GetFileAsync(logFileName, true).ConfigureAwait(false);
                if (logFile is null)
                {
                    continue;
                }

                await logFile.LoadPropertiesAsync();
                // The stream is owned by the reader below and is disposed with it when this loop
                // iteration ends.
                var fileStream = (await logFile.GetStreamAsync()!.ConfigureAwait(false))!;
                using var streamReader = new StreamReader(fileStream, Encoding.UTF8);
                using var csvReader = new CsvReader(streamReader, new CsvConfiguration(CultureInfo.InvariantCulture)
                {
                    Delimiter = ",",
                    Encoding = Encoding.UTF8
                });
                // No header is configured, so a header line is not skipped explicitly. A row whose
                // first field is not a timestamp fails the checks below and is dropped.
                while (csvReader.Read())
                {
                    // All of these checks must pass, or the row is dropped silently. The parse
                    // order matches the column order: timestamp, entity type, source id, session,
                    // log code.
                    if (DateTimeOffset.TryParse(csvReader.GetField(0), out var timestamp)
                        && timestamp >= from
                        && timestamp < to
                        && Enum.TryParse(csvReader.GetField(1), out EntityTypeCode sourceEntityType)
                        && csvReader.TryGetField(2, out long sourceId)
                        && csvReader.TryGetField<Guid?>(3, out var sessionGuid)
                        && Enum.TryParse(csvReader.GetField(4), out AnalyticsLogCode logCode))
                    {
                        yield return new ProofOfPlayEvent
                        {
                            Timestamp = timestamp,
                            SourceEntityType = sourceEntityType,
                            SourceId = sourceId,
                            SessionGuid = sessionGuid,
                            LogCode = logCode,
                            Subject = csvReader.GetField(5),
                            Value = csvReader.GetField(6)
                        };
                    }
                }
            }
        }
    }
}
