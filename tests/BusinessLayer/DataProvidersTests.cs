/*
 * Tests that fetch each clip type's data the way the definition provider does, by calling
 * BaseDataProvider.GetDataForClip inside a fixture session, and that save data provider
 * configurations and cache entries through the business layer's services. Feeds are served from
 * the fixture's local server: Serve writes a body into fixture.Served under a path and returns the
 * full URL, and ExternalClip wraps that URL in a single external data setting. Tracked-clip tests
 * build a separate player fixture with TrackedPlayerAsync and dispose it themselves. In those
 * tests the clip is saved before ExternalDataProvider is asked for its data, and UpdateAsync runs
 * the fetch that the update job would otherwise run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Calvora.EvtaVel.BusinessLayer.Caching;
using Calvora.EvtaVel.BusinessLayer.Data.External;
using Calvora.EvtaVel.BusinessLayer.Data.Schedule;
using Calvora.EvtaVel.BusinessLayer.Data.Weather;
using Calvora.EvtaVel.BusinessLayer.Playlists;
using Calvora.EvtaVel.BusinessLayer.Scheduler;
using Calvora.EvtaVel.BusinessLayer.Scheduler.ExternalDataHandler;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Directory;
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.Data.Weather;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Template;
using Calvora.ServerFileStore;
using ClosedXML.Excel;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Program.Tests.BusinessLayer
{
    /// <summary>Each clip's data fetched as the definition provider fetches it: BaseDataProvider.GetDataForClip in a session.</summary>
    public class DataProvidersTests : IDisposable
    {
        /// <summary>
        /// Registers an Excel parser so the Excel external data test can read workbooks. Each test
        /// gets its own fixture, and Dispose releases it.
        /// </summary>
        private readonly BusinessLayerFixture fixture = new BusinessLayerFixture(s => s.AddSingleton<IExcelFileParser, Calvora.Common.DataHandler.Excel.ExcelFileParser>());

        public void Dispose() => fixture.Dispose();

        private string Serve(string path, string contentType, string body)
        {
            // Writing the same path again replaces its content type and body. The body is stored
            // as UTF-8 bytes.
            fixture.Served[path] = (contentType, Encoding.UTF8.GetBytes(body));
            // The returned value is the full URL that clips point at, for example the server URL
            // followed by "/menu.csv".
            return fixture.ServerUrl + path;
        }

        private async Task<T> GetDataAsync<T>(Clip clip, Type provider, DataProviderConfiguration configuration = null)
        {
            // The session lives only for this call and is disposed once the provider has returned.
            // The cast lets a provider's null result come back as null, which the XSLT test relies
            // on.
            using var session = fixture.StartSession();
            return (T)await BaseDataProvider.GetDataForClip(clip, session, provider, configuration);
        }

        /// <summary>
        /// Every external clip here has exactly one setting, with ';' as the delimiter and a header
        /// row. ModelDsName "feed" becomes the data's Name in the CSV test, and the Excel test's
        /// template data source links to the same name.
        /// </summary>
        private static ExternalDataClip ExternalClip(string url, ExternalDataTypes type) => new ExternalDataClip
        {
            ExternalDataSettings = new List<ExternalDataSettings> { new ExternalDataSettings { Url = url, DataType = type, Delimiter = ";", HasHeaders = true, ModelDsName = "feed" } }
        };

        [Fact]
        public async Task Provider_is_stored_with_its_values_then_saved_again_with_one_value_replaced()
        {
            // The provider's DataGroupId 4 needs this account and data group in the store before
            // the save.
            await fixture.SeedAsync(new Calvora.DAL.Entities.GroupAccount { Id = 3, Name = "Account" }, new Calvora.DAL.Entities.DataGroup { Id = 4, GroupAccountId = 3, Name = "Providers", GroupType = "OTHER" });
            // Both saves use provider Id 21 and mark everything Added, so the second save must
            // update the existing provider rather than insert a duplicate.
            DataProviderConfiguration Provider(params (long Id, string Key)[] values) => new DataProviderConfiguration { Id = 21, DataGroupId = 4, Name = "Feeds", Guid = Guid.NewGuid(), EntityState = Calvora.Common.EntityState.Added,
                ConfigurationValues = values.Select(v => new DataProviderConfigurationValue { Id = v.Id, DataProviderId = 21, Key = v.Key, Value = "x", EntityState = Calvora.Common.EntityState.Added }).ToList() };
            // The first save stores A and B. The second keeps B, drops A and adds C, so the stored
            // keys should read B, C.
            foreach (var provider in new[] { Provider((31, "A"), (32, "B")), Provider((32, "B"), (33, "C")) })
            {
                // Each save gets its own scope, so the second save starts with no entities still
                // tracked from the first.
                using var save = fixture.Container.CreateScope();
                var result = await save.ServiceProvider.GetRequiredService<Calvora.EvtaVel.BusinessLayer.Data.DataProvidersServices>().SaveDataProviderConfigurationAsync(provider);
                Assert.True(result.Result != Calvora.Common.SaveResultTypes.Failed, result.Exception?.ToString());
            }

            using var scope = fixture.Container.CreateScope();
            // The keys are ordered by value Id (32, then 33), so the comparison does not depend on
            // the order in which the store returns rows.
            var stored = await scope.ServiceProvider.GetRequiredService<Calvora.DAL.Entities.IxraNix>().DataProviderConfigurations.OrderBy(v => v.Id).Select(v => v.Key).ToListAsync();
            Assert.Equal(new[] { "B", "C" }, stored);
        }

        [Fact]
        public async Task Weather_clip_gets_current_conditions_and_the_days_left_in_the_forecast()
        {
            // The location's TimezoneId is UTC, so forecast days are measured against today's UTC
            // date.
            var today = DateTime.UtcNow.Date;
            const string condition = "\"Condition\":{\"Code\":\"1000\",\"Languages\":[]}";
            Serve("/weather/Current", "application/json", "{\"Location\":{\"Name\":\"Montreal\",\"TimezoneId\":\"UTC\"},\"CurrentWeather\":{\"LastUpdate\":\"" + DateTimeOffset.UtcNow.ToString("O") +
                "\",\"TempC\":21.5,\"FeelslikeC\":20,\"Humidity\":40,\"VisibilityKm\":10,\"WindDegree\":90,\"WindKph\":12.4,\"IsDay\":true," + condition + "}}");
            // The forecast covers yesterday, today and tomorrow, with maximum temperatures 24, 25
            // and 26. The provider must drop yesterday's entry, which is why only 25 and 26 are
            // expected.
            Serve("/weather/Forecast", "application/json", "{\"Location\":{\"Name\":\"Montreal\",\"TimezoneId\":\"UTC\"},\"Days\":[" +
                string.Join(",", new[] { -1, 0, 1 }.Select(d => "{\"Date\":\"" + today.AddDays(d).ToString("yyyy-MM-dd") + "\",\"MaxTempC\":" + (25 + d) + ",\"MinTempC\":10," + condition + "}")) + "]}");

            var data = await GetDataAsync<WeatherData>(new WeatherClip { FriendlyName = "Home", Latitude = 45.5m, Longitude = -73.6m }, typeof(WeatherDataProvider));

            // A wind of 12.4 km/h is expected to read back as 12.
            Assert.Equal(("Montreal", 21.5m, 12), (data.LocationName, data.CurrentWeather.Temperature, data.CurrentWeather.WindSpeed));
            Assert.Equal(new[] { 25m, 26m }, data.Days.Select(d => d.MaxTemperature));
        }

        [Fact]
        public async Task Csv_external_data_becomes_a_table_named_by_its_header()
        {
            // The "# a comment" line must be skipped, leaving two data rows under the header
            // Dish;Price.
            var url = Serve("/menu.csv", "text/csv", "Dish;Price\nSoup;4.50\n# a comment\nSalad;6\n");

            var data = await GetDataAsync<CsvDatasourceData>(ExternalClip(url, ExternalDataTypes.Csv), typeof(ExternalDataProvider));

            Assert.Equal(new[] { "Dish", "Price" }, data.DataTable.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new[] { "Soup|4.50", "Salad|6" }, data.DataTable.Rows.Cast<DataRow>().Select(r => r[0] + "|" + r[1]));
            // Status Available and the name "feed" come from the clip's setting, not from the
            // file.
            Assert.Equal((DataSourceStatus.Available, "feed"), (data.Status, data.Name));
        }

        [Fact]
        public async Task Xml_external_data_is_loaded_as_a_document()
        {
            var url = Serve("/news.xml", "application/xml", "<news><item>First</item><item>Second</item></news>");

            var data = await GetDataAsync<XmlDatasourceData>(ExternalClip(url, ExternalDataTypes.Xml), typeof(ExternalDataProvider));

            Assert.Equal(new[] { "First", "Second" }, data.XmlDocument.SelectNodes("/news/item").Cast<System.Xml.XmlNode>().Select(n => n.InnerText));
            Assert.Equal(DataSourceStatus.Available, data.Status);
        }

        [Fact]
        public async Task Xml_with_xslt_external_data_keeps_an_rss_feed_and_drops_another_document()
        {
            // Only the RSS document should survive the XSLT data type. The plain <news> document
            // served beside it should yield no data.
            var rss = Serve("/news.xml", "application/xml", "<rss version=\"2.0\"><channel><item><title>Lobby opens</title></item></channel></rss>");
            var other = Serve("/other.xml", "application/xml", "<news><item>First</item></news>");

            var data = await GetDataAsync<XmlDatasourceData>(ExternalClip(rss, ExternalDataTypes.XLST), typeof(ExternalDataProvider));

            Assert.Equal("Lobby opens", data.XmlDocument.SelectSingleNode("/rss/channel/item/title").InnerText);
            // For a document that is not an RSS feed, the provider returns null rather than an
            // empty document.
            Assert.Null(await GetDataAsync<XmlDatasourceData>(ExternalClip(other, ExternalDataTypes.XLST), typeof(ExternalDataProvider)));
        }

        [Fact]
        public async Task Excel_external_data_reads_the_range_of_the_clip_template_data_source()
        {
            // The program registers the code pages the column name cleaning needs at start.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            // Builds a workbook in memory. The header row A1:B1 and one data row sit inside the
            // range A1:B3, and D9 lies outside it.
            var workbook = new System.IO.MemoryStream();
            using (var book = new XLWorkbook())
            {
                var sheet = book.AddWorksheet("Prices");
                sheet.Cell("A1").Value = "Item";
                sheet.Cell("B1").Value = "Price";
                sheet.Cell("A2").Value = "Coffee";
                sheet.Cell("B2").Value = 2.5;
                sheet.Cell("D9").Value = "outside the range";
                book.SaveAs(workbook);
            }
            // The bytes are served as-is. The served body is binary here, so the UTF-8 Serve
            // helper is not used.
            fixture.Served["/prices.xlsx"] = ("application/octet-stream", workbook.ToArray());
            var clip = ExternalClip(fixture.ServerUrl + "/prices.xlsx", ExternalDataTypes.Excel);
            // The range comes from the clip's template data source linked under "feed", not from
            // the external setting. Row 3 of A1:B3 is empty, so only the Coffee row is expected.
            clip.Template = new TemplateDefinition { DataSources = { new TemplateDataSourceLink { ModelDsName = "feed",
                DataSource = new TemplateExcelDataSource { Id = 8, ExcelRangeSheet = "Prices", ExcelRangePoint1 = "A1", ExcelRangePoint2 = "B3" } } } };

            var data = await GetDataAsync<ExcelDatasourceData>(clip, typeof(ExternalDataProvider));

            var table = Assert.Single(data.ExcelSet.Tables.Cast<DataTable>());
            Assert.Equal(("Prices", "Coffee|2.5"), (table.TableName, string.Join(";", table.Rows.Cast<DataRow>().Select(r => r[0] + "|" + r[1]))));
            // The identifier ends with the template data source's Id, 8.
            Assert.EndsWith("_8", data.UniqueIdentifier);
        }

        [Fact]
        public async Task External_data_clip_saved_with_its_own_template_stores_it_and_is_read_back_with_it()
        {
            // The playlist and the template both use data group 4.
            await fixture.SeedAsync(new Calvora.DAL.Entities.GroupAccount { Id = 3, Name = "Account" }, new Calvora.DAL.Entities.DataGroup { Id = 4, GroupAccountId = 3, Name = "Media", GroupType = "OTHER" });
            using var scope = fixture.Container.CreateScope();
            var playlists = scope.ServiceProvider.GetRequiredService<PlaylistServices>();
            var playlist = new PlaylistDefinition { Name = "Lobby", DataGroupId = 4 };
            await playlists.SavePlaylistAsync(playlist);
            // As the player's first save holds it: the clip's template, fetched with it, not stored yet.
            var template = new TemplateDefinition { Id = 5, Name = "Data", Width = 1920, Height = 1080, DataGroupId = 4, Definition = "<Model/>", EntityState = Calvora.Common.EntityState.Added };
            // The clip is only saved and read back, so the URL is never fetched.
            var clip = ExternalClip("http://127.0.0.1/rates.json", ExternalDataTypes.Json);
            (clip.PlaylistId, clip.ClipTitle, clip.PlayLength, clip.TemplateId, clip.Template) = (playlist.Id, "Rates", 10, 5, template);

            // The clip carries an Added template that is not in the store yet. The save must store
            // the template along with the clip, or the template reference would not resolve.
            var saved = await playlists.SaveClipAsync(clip);

            Assert.True(saved.Result != Calvora.Common.SaveResultTypes.Failed, saved.Exception?.ToString());
            Assert.Equal(5, Assert.Single(await playlists.GetClipsForPlaylistAsync(playlist.Id)).TemplateId);
        }

        /// <summary>
        /// The player's wiring: the update tracker (its scheduler left out: the test runs the job's work) and the feeds' container,
        /// serving one feed, with a template and a playlist to put a clip in.
        /// </summary>
        private static async Task<BusinessLayerFixture> TrackedPlayerAsync(string path, string contentType, string body)
        {
            // The update tracker is registered on its own, with only a session provider, so no
            // scheduled job runs during these tests.
            var player = new BusinessLayerFixture(s => s.AddSingleton(sp => new ExternalDataUpdateTracker(sp.GetRequiredService<Calvora.Common.ISessionProvider>())));
            var files = (FileStoreManager)player.Container.GetRequiredService<IFileStoreManager>();
            // Downloaded feeds go to an "ExternalData" file container in a folder under the
            // player's own directory.
            files.AddContainer(new Calvora.ServerFileStore.FileSystem.FileSystemContainer("ExternalData", System.IO.Directory.CreateDirectory(System.IO.Path.Combine(player.Dir, "external")).FullName, files));
            player.Served[path] = (contentType, Encoding.UTF8.GetBytes(body));
            // Template 5 and playlist 6 are the Ids that the tracked tests give their clips.
            await player.SeedAsync(new Calvora.DAL.Entities.GroupAccount { Id = 3, Name = "Account" }, new Calvora.DAL.Entities.DataGroup { Id = 4, GroupAccountId = 3, Name = "Media", GroupType = "OTHER" },
                new Calvora.DAL.Entities.Template { Id = 5, Name = "Data", Width = 1920, Height = 1080, DataGroupId = 4, Definition = "<Model/>" }, new Calvora.DAL.Entities.Playlist { Id = 6, Name = "Lobby", DataGroupId = 4 });
            // The caller owns the returned fixture and must dispose it.
            return player;
        }

        [Fact]
        public async Task Json_external_data_of_a_tracked_clip_is_loaded_once_its_update_job_has_fetched_it()
        {
            using var player = await TrackedPlayerAsync("/rates.json", "application/json", "{\"rates\":[{\"room\":\"Single\",\"price\":90}]}");
            using var scope = player.Container.CreateScope();
            var playlists = scope.ServiceProvider.GetRequiredService<PlaylistServices>();
            var clip = ExternalClip(player.ServerUrl + "/rates.json", ExternalDataTypes.Json);
            (clip.PlaylistId, clip.ClipTitle, clip.PlayLength, clip.TemplateId) = (6, "Rates", 10, 5);
            await playlists.SaveClipAsync(clip);
            var provider = scope.ServiceProvider.GetRequiredService<ExternalDataProvider>();

            // Before any update has fetched the feed, the clip's single data entry reads as
            // LoadError.
            Assert.Equal(DataSourceStatus.LoadError, Assert.Single(await provider.GetDatasForClipAsync(clip, scope.ServiceProvider)).Status);
            // Runs the fetch for the clip's only setting, as the update job would.
            await provider.UpdateAsync(clip.ExternalDataSettings[0]);

            var data = Assert.IsType<JsonDatasourceData>(Assert.Single(await provider.GetDatasForClipAsync(clip, scope.ServiceProvider)));
            // After the fetch, the stored JSON text is parsed back and its first rate is expected
            // to be 90.
            Assert.Equal((DataSourceStatus.Available, 90), (data.Status, (int)Newtonsoft.Json.Linq.JObject.Parse(data.JsonString)["rates"][0]["price"]));
        }

        [Fact]
        public async Task Xml_external_data_of_a_tracked_clip_with_a_processor_that_is_not_well_formed_reads_as_a_download_error()
        {
            // The <item> element is never closed, so the document is not well formed.
            using var player = await TrackedPlayerAsync("/news.xml", "application/xml", "<news><item>First</news>");
            using var scope = player.Container.CreateScope();
            var clip = ExternalClip(player.ServerUrl + "/news.xml", ExternalDataTypes.Xml);
            (clip.PlaylistId, clip.ClipTitle, clip.PlayLength, clip.TemplateId, clip.ExternalDataSettings[0].DataProcessor) = (6, "News", 10, 5, "DecodeHtmlEntitiesDataProcessor");
            await scope.ServiceProvider.GetRequiredService<PlaylistServices>().SaveClipAsync(clip);
            var provider = scope.ServiceProvider.GetRequiredService<ExternalDataProvider>();
            // The data is requested once before the update, in the same order as the JSON test,
            // where this first read comes back as LoadError.
            await provider.GetDatasForClipAsync(clip, scope.ServiceProvider);

            await provider.UpdateAsync(clip.ExternalDataSettings[0]);

            // A processing failure is expected to surface as DownloadError, not LoadError.
            Assert.Equal(DataSourceStatus.DownloadError, Assert.Single(await provider.GetDatasForClipAsync(clip, scope.ServiceProvider)).Status);
        }

        [Fact]
        public async Task Feed_fetched_by_a_handler_made_without_a_logger_is_available()
        {
            // The feed is a local file, so DownloadFileAsync gets a file URI rather than an HTTP
            // one.
            var path = System.IO.Path.Combine(fixture.Dir, "feed.csv");
            System.IO.File.WriteAllText(path, "room;price");
            using var scope = fixture.Container.CreateScope();

            // The handler is built only from the scope's service provider.
            var info = await new RawFeedHandler(scope.ServiceProvider).DownloadFileAsync(new Uri(path), false, null, null);

            // The stream may be null because this handler does no processing, so it is disposed
            // only if present.
            info.Stream?.Dispose();
            Assert.Equal(DataSourceStatus.Available, info.DataSourceStatus);
        }

        /// <summary>
        /// A handler that skips processing and whose ProcessAsync returns null.
        /// </summary>
        private sealed class RawFeedHandler(IServiceProvider scope) : ExternalDataHandler(scope)
        {
            public override bool ProcessFile => false;
            public override Task<DataHandlerReturn> ProcessAsync(ExternalFileInfo externalFileInfo, System.IO.Stream inputStream, System.IO.Stream outputStream = null) => Task.FromResult<DataHandlerReturn>(null);
        }

        [Fact]
        public async Task Feed_a_handler_reads_and_hands_back_unchanged_keeps_its_text()
        {
            var path = System.IO.Path.Combine(fixture.Dir, "feed.csv");
            System.IO.File.WriteAllText(path, "room;price");
            using var scope = fixture.Container.CreateScope();

            var info = await new ScanningFeedHandler(scope.ServiceProvider).DownloadFileAsync(new Uri(path), false, null, null);

            // The handler leaves the stream at its end. Reading the full text here means the
            // stream handed back must be read from its start.
            using var reader = new System.IO.StreamReader(info.Stream);
            Assert.Equal((DataSourceStatus.Available, "room;price"), (info.DataSourceStatus, reader.ReadToEnd()));
        }

        /// <summary>
        /// A handler that reads its whole input, then returns that same stream as its output.
        /// </summary>
        private sealed class ScanningFeedHandler(IServiceProvider scope) : ExternalDataHandler(scope)
        {
            public override bool ProcessFile => true;
            public override Task<DataHandlerReturn> ProcessAsync(ExternalFileInfo externalFileInfo, System.IO.Stream inputStream, System.IO.Stream outputStream = null)
            {
                // Rewinds first, so the whole input is read whatever position the stream arrives
                // at.
                inputStream.Seek(0, System.IO.SeekOrigin.Begin);
                inputStream.CopyTo(System.IO.Stream.Null);
                return Task.FromResult(new DataHandlerReturn { OutputStream = inputStream });
            }
        }

        [Fact]
        public void Base_provider_of_a_clip_type_is_its_guid_and_of_a_type_none_lists_the_empty_guid()
        {
            // The weather clip type maps to a fixed provider Guid. A media clip has no base
            // provider and gets Guid.Empty.
            Assert.Equal(new Guid("958bdc59-0ee6-413e-9ed4-34a8a2396082"), BaseDataProvider.GetBaseDataProviderForClipType(PlaylistClipType.Weather, PlaylistClipSubType.NoSubType));
            Assert.Equal(Guid.Empty, BaseDataProvider.GetBaseDataProviderForClipType(PlaylistClipType.Media, PlaylistClipSubType.NoSubType));
        }

        [Fact]
        public void Json_external_data_is_written_as_its_object_with_its_last_update_alone_within_a_data_source_and_hidden()
        {
            // LastUpdate is given in UTC, while the feed's own "at" string carries an offset, so
            // the test can tell whether the text is re-serialized.
            var data = new JsonDatasourceData { JsonString = "{\"rates\":[{\"room\":\"Single\",\"price\":90}],\"at\":\"2024-05-01T10:00:00+02:00\"}", LastUpdate = new DateTimeOffset(2024, 5, 1, 8, 0, 0, TimeSpan.Zero) };

            // Serialized alone, the data is written as the feed's own JSON object with LastUpdate
            // appended to it.
            var alone = Newtonsoft.Json.JsonConvert.SerializeObject(data);
            // Nested in another object, the data must stay one value under "Data", with "Key"
            // after it.
            var source = Newtonsoft.Json.Linq.JObject.Parse(Newtonsoft.Json.JsonConvert.SerializeObject(new { Data = data, Key = "feed" }));

            // The feed's own text is kept, its date string too, and the data's LastUpdate is its last member.
            Assert.StartsWith("{\"rates\":[{\"room\":\"Single\",\"price\":90}],\"at\":\"2024-05-01T10:00:00+02:00\",\"LastUpdate\":", alone);
            Assert.Equal(data.LastUpdate, (DateTimeOffset)Newtonsoft.Json.Linq.JObject.Parse(alone)["LastUpdate"]);
            Assert.Equal(new[] { "Data", "Key" }, source.Properties().Select(p => p.Name));
            Assert.Equal(data.LastUpdate, (DateTimeOffset)source["Data"]["LastUpdate"]);
            // Data a parking filter hid has its text emptied.
            var hidden = Newtonsoft.Json.JsonConvert.SerializeObject(new { Data = new JsonDatasourceData { JsonString = "", LastUpdate = data.LastUpdate } });
            Assert.Equal(data.LastUpdate, (DateTimeOffset)Newtonsoft.Json.Linq.JObject.Parse(hidden)["Data"]["LastUpdate"]);
        }

        [Fact]
        public async Task Ics_schedule_expands_recurring_events_within_the_clip_days()
        {
            // The event starts at ten today, local time, in the floating form without a time zone.
            var start = DateTime.Today.AddHours(10).ToString("yyyyMMdd'T'HHmmss");
            var url = Serve("/rooms.ics", "text/calendar", "BEGIN:VCALENDAR\r\nVERSION:2.0\r\nPRODID:test\r\nBEGIN:VEVENT\r\nUID:1\r\nDTSTART:" + start +
                "\r\nDURATION:PT1H\r\nRRULE:FREQ=DAILY;COUNT=5\r\nSUMMARY:Standup\r\nLOCATION:Room 2\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n");
            // IcsFileUrls holds the list of calendar URLs, here a single one.
            var configuration = new DataProviderConfiguration { ConfigurationValues = { new DataProviderConfigurationValue { Key = "IcsFileUrls", Value = url } } };

            // The daily rule yields five occurrences, but a custom length of 2 days keeps only
            // today and tomorrow.
            var data = await GetDataAsync<IcsScheduleClipData>(new ScheduleClip { ScheduleLengthType = ScheduleLengthType.CUSTOM, NumberOfDays = 2 }, typeof(IcsScheduleDataProvider), configuration);

            var entries = data.Scheduling.Entries.Cast<DirectoryScheduleEntry>().ToList();
            Assert.Equal(new[] { DateTime.Today.AddHours(10), DateTime.Today.AddDays(1).AddHours(10) }, entries.Select(e => e.Start));
            // Each entry carries the summary as title, the location as resource name, and a single
            // Unavailable status.
            Assert.All(entries, e => Assert.Equal(("Standup", "Room 2", ScheduleOccurrenceStatusType.Unavailable), (e.Title, e.Resource.NameEn, e.Status.Single().Status)));
            // A list whose lines end in CR LF, the last one too, reads the same.
            configuration.ConfigurationValues[0].Value = url + "\r\n";
            // The same two occurrences are expected after the trailing CR LF is added.
            Assert.Equal(2, (await GetDataAsync<IcsScheduleClipData>(new ScheduleClip { ScheduleLengthType = ScheduleLengthType.CUSTOM, NumberOfDays = 2 }, typeof(IcsScheduleDataProvider), configuration)).Scheduling.Entries.Count());
        }

        [Fact]
        public async Task Cached_file_read_into_memory_keeps_its_disk_copy_date_and_version()
        {
            using var scope = fixture.Container.CreateScope();
            var cache = (CachingStore)scope.ServiceProvider.GetRequiredService<ICachingStore>();
            var modified = new DateTimeOffset(2024, 3, 1, 8, 0, 0, TimeSpan.Zero);
            // Runs once reading as a stream and once as an object, each with a fresh key so the
            // rounds do not share an entry.
            foreach (var asStream in new[] { true, false })
            {
                var key = "feed-" + Guid.NewGuid();
                // The entry is written to disk only, with a modification date and the version
                // "\"v1\"".
                await cache.PutAsync(key, new System.IO.MemoryStream(Encoding.UTF8.GetBytes("[\"a\",\"b\"]")), new CachingOptions(CachingDestination.Disk, modified, "\"v1\""));

                // Reading with MemoryAndDisk pulls the entry into memory. The date and version
                // must survive that read.
                if (asStream) using (var stream = await cache.GetStreamAsync(key, CachingDestination.MemoryAndDisk)) Assert.Equal("[\"a\",\"b\"]", new System.IO.StreamReader(stream).ReadToEnd());
                else Assert.Equal(new[] { "a", "b" }, await cache.GetObjectAsync<string[]>(key, CachingDestination.MemoryAndDisk));

                Assert.Equal(((DateTimeOffset?)modified, "\"v1\""), await cache.GetLastModificationDateAndVersionAsync(key));
                // The disk copy must still exist under the key's file name with ".bin", after the
                // read into memory.
                Assert.True(await (await cache.GetFileStoreContainerAsync()).FileExistsAsync(Calvora.Common.Utils.IoUtils.MakeValidFileName(key, ".bin")));
            }
        }

        [Fact]
        public async Task Download_over_the_memory_limit_cached_for_memory_goes_to_disk()
        {
            using var scope = fixture.Container.CreateScope();
            var cache = (CachingStore)scope.ServiceProvider.GetRequiredService<ICachingStore>();
            // One byte over the per-element memory limit, so the entry cannot stay in memory.
            var size = cache.MaxBytesPerElementInMemory + 1L;
            var zipped = new System.IO.MemoryStream();
            // leaveOpen is true, so zipped stays usable after the compressor is disposed and
            // flushes.
            using (var zip = new System.IO.Compression.GZipStream(zipped, System.IO.Compression.CompressionMode.Compress, true)) zip.Write(new byte[size]);
            // Rewinds the compressed bytes so the decompressing stream reads them from the start.
            zipped.Position = 0;
            var key = "feed-" + Guid.NewGuid();

            // As a download's body arrives: a stream that cannot seek, of the size its header gave.
            await cache.PutAsync(key, new System.IO.Compression.GZipStream(zipped, System.IO.Compression.CompressionMode.Decompress), new CachingOptions(CachingDestination.Memory), size);

            // Although Memory was requested, the entry must be readable at its full length, which
            // means it went to disk.
            using var stored = await cache.GetStreamAsync(key);
            Assert.Equal(size, stored.Length);
        }
    }
}
