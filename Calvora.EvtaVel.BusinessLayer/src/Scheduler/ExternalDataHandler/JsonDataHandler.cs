/*
 * Streams a JSON document token by token into a compact copy. Every string value is passed through
 * each data processor in turn. If the value then parses as an absolute URI that a matcher accepts,
 * the referenced file is downloaded into related_files, uploaded to the store when changed, and
 * the string is replaced by its store address. All other tokens are copied unchanged. ProcessFile
 * is false, so related downloads made on this instance keep their raw stream for upload.
 */
using Calvora.Common.Logging;
using Calvora.EvtaVel.Data;
using Calvora.ServerFileStore;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Scheduler.ExternalDataHandler
{
    internal class JsonDataHandler : ExternalDataHandler
    {
        private readonly IEnumerable<UriMatcher> uriMatchers;
        private readonly IEnumerable<DataProcessor> dataProcessors;

        public override bool ProcessFile
        {
            get
            {
                return false;
            }
        }
        public JsonDataHandler(IServiceProvider scope, IEnumerable<UriMatcher> uriMatchers, IEnumerable<DataProcessor> dataProcessors, ICalvoraLogger logger = null) 
            : base(scope, logger)
        {
            this.uriMatchers = uriMatchers;
            this.dataProcessors = dataProcessors;
        }

        /// <summary>
        /// Returns false when there are no matchers.
        /// </summary>
        public bool ValidateUri(Uri uri)
        {
            return uriMatchers.Any(m => m.ValidateUri(uri));
        }

        public override async Task<DataHandlerReturn> ProcessAsync(ExternalFileInfo externalFileInfo, Stream inputStream, Stream outputStream = null)
        {
            if (outputStream == null)
            {
                outputStream = new MemoryStream();
            }
            DataHandlerReturn ret = new DataHandlerReturn();
            ret.OutputStream = outputStream;

            IFileStoreContainer container = await GetContainer().ConfigureAwait(false);

            // The writer is flushed at the end but not closed, so outputStream stays open for the
            // caller.
            StreamWriter sw = new StreamWriter(outputStream, Encoding.UTF8);
            JsonWriter writer = new JsonTextWriter(sw);

            // Disposing the readers also closes inputStream.
            using (var textReader = new StreamReader(inputStream))
            {
                using (var reader = new JsonTextReader(textReader))
                {
                    writer.Formatting = Formatting.None;

                    while (reader.Read())
                    {
                        object value = reader.Value;
                        bool found = false;
                        // Only string values are candidates; property names arrive as
                        // JsonToken.PropertyName and are copied as they are.
                        if (reader.TokenType == JsonToken.String && value != null)
                        {
                            foreach (var dataProcessor in dataProcessors)
                            {
                                // Processors chain, each receiving the previous output. found is
                                // set once any processor exists, so the value is then written with
                                // WriteValue.
                                value = dataProcessor.ProcessString(value as string);
                                found = true;
                            }
                            if (uriMatchers.Any() && Uri.TryCreate(value as string, UriKind.Absolute, out Uri uri))
                            {
                                if (ValidateUri(uri))
                                {
                                    found = true;
                                    // The recheck flag is false, so the related file's own related
                                    // files are not revisited.
                                    ExternalFileInfo relatedFileInfo = await DownloadFileAsync(uri, false, externalFileInfo.DataSourceStatus, subFolder: FOLDER_RELATED_FILES).ConfigureAwait(false);
                                    if (relatedFileInfo != null && relatedFileInfo.DataSourceStatus == DataSourceStatus.Available)
                                    {
                                        // The file is uploaded only when new content arrived;
                                        // otherwise the stored copy is reused. The remote date is
                                        // persisted on the stored file, which the next run reads
                                        // as lastUpdate.
                                        if (relatedFileInfo.ContentChanged)
                                        {
                                            var file = await (await GetContainer().ConfigureAwait(false)).UploadStreamAsync(relatedFileInfo.Stream, relatedFileInfo.FileName).ConfigureAwait(false);

                                            if (relatedFileInfo.LastModificationDate != null)
                                            {
                                                file.SetModificationDate((DateTimeOffset)relatedFileInfo.LastModificationDate);
                                                await file.PersistAsync().ConfigureAwait(false);
                                            }
                                        }
                                        // Each backslash in the name becomes two slashes, so
                                        // "related_files\x.json" is appended to the container URI
                                        // as "related_files//x.json".
                                        value = container.Uri?.ToString() + relatedFileInfo.FileName.Replace("\\", "//");
                                        ret.RelatedFiles.Add(relatedFileInfo.FileName);
                                    }
                                    else
                                    {
                                        // An unavailable related file blanks the string instead of
                                        // keeping the remote URI.
                                        value = "";
                                    }
                                }
                            }
                        }

                        if (found)
                        {
                            writer.WriteValue(value);
                        }
                        else
                        {
                            // With writeChildren false only the current token is copied; the loop
                            // then reads any nested tokens itself.
                            writer.WriteToken(reader, false);
                        }
                    }
                }
            }

            // Pushes buffered text into outputStream and leaves its position at the end; the
            // Iclient handler rewinds it.
            writer.Flush();

            return ret;
        }
    }
}
