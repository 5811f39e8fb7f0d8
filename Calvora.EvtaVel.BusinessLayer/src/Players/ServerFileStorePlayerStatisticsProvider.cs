/*
 * Reads a player's statistics events for a time range from daily CSV log files in the file store's
 * log container and yields them lazily as an async stream. Each calendar day gets its own file,
 * and days whose file is missing are skipped. A row is yielded only when it has six fields, a
 * parsable timestamp inside the range and a known event name. If the log container is absent, the
 * sequence is empty.
 */
using CsvHelper;
using CsvHelper.Configuration;
using Calvora.EvtaVel.Products.Player;
using Calvora.ServerFileStore;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Players
{
	public class ServerFileStorePlayerStatisticsProvider : IPlayerStatisticsProvider
	{
		/// <summary>
		/// Path segment between the player id and the day's file name.
		/// </summary>
		public const string LOG_FILE_TYPE = "Statistics";
		private readonly IFileStoreManager fileStoreManager;

		public ServerFileStorePlayerStatisticsProvider(IFileStoreManager fileStoreManager)
		{
			this.fileStoreManager = fileStoreManager;
		}

		public async IAsyncEnumerable<PlayerStatisticsEvent> GetStatisticsForPlayer(long playerId, DateTime from, DateTime to)
		{
			var logFilesContainer = await fileStoreManager.GetContainerByName(FileStoreBaseContainersName.LogFiles).ConfigureAwait(false);
			if (logFilesContainer == null)
				yield break;

			// Starting at midnight means a range that begins at 15:30 still opens that day's file.
			// The loop stops once the day reaches `to`, so a `to` of exactly midnight never opens
			// that day's file.
			DateTime day = from.Date;
			while (day < to)
			{
				string filePath = $"players/{playerId}/{LOG_FILE_TYPE}/{day.ToString("yyyyMMdd")}.txt";
				var playerFile = await logFilesContainer.GetFileAsync(filePath, true).ConfigureAwait(false);
				if (playerFile != null)
				{
					await playerFile.LoadPropertiesAsync();
					var stream = await playerFile.GetStreamAsync().ConfigureAwait(false);
					// Disposing the reader at the end of each day's block also closes that file's
					// stream.
					using var reader = new StreamReader(stream, Encoding.UTF8);
					using var csv = new CsvReader(reader, new CsvConfiguration(CultureInfo.InvariantCulture)
					{
						Delimiter = ",",
						Encoding = Encoding.UTF8
					});
					// Özel satır bazlı CSV okuyucu
					while (csv.Read())
					{
						// Rows with any other field count are skipped rather than ending the read.
						if (csv.ColumnCount != 6)
							continue; // Boş veya hatalı satırları atla

						// 1. Sütun: Timestamp
						string timestampStr = csv.GetField(0);
						string duration = csv.GetField(1);
						// 5. Sütun: Duration
						string durationStr = csv.GetField(4);
						TimeSpan? durationTs = null;
						// Field 4 is whole milliseconds, so "1500" becomes 1.5 seconds. An empty
						// or non-integer value leaves Duration null, but the row is still yielded.
						if (!string.IsNullOrEmpty(durationStr) && int.TryParse(durationStr, out int durationInt))
						{
							durationTs = TimeSpan.FromMilliseconds(durationInt);
						}

						// The lower bound is inclusive and the upper bound exclusive, which drops
						// earlier rows in the first day's file. Event names in field 2 match
						// StatisticsEvent ignoring case.
						if (DateTimeOffset.TryParse(timestampStr, out var timestamp) &&
							timestamp >= from && timestamp < to &&
							Enum.TryParse<StatisticsEvent>(csv.GetField(2), true, out var eventType))
						{
							// Fields 3 and 5 are passed through as raw strings.
							yield return new PlayerStatisticsEvent()
							{
								Timestamp = timestamp,
								Event = eventType,
								Id = csv.GetField(3),
								Duration = durationTs,
								Value = csv.GetField(5)
							};
						}
					}
				}
				day = day.AddDays(1);
			}
			yield break;
		}
	}
}
