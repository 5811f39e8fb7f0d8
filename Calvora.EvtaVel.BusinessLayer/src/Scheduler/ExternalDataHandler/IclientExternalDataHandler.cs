/*
 * Top-level handler that always takes the temp-file path. It gathers settings from its own list
 * and from the update tracker, and builds URI matchers and data processors from them. It then
 * picks an XML, JSON or CSV handler by the provider's content type to rewrite the stream. Without
 * a tracker no related-file matching is done. With neither matchers nor processors, or with an
 * unrecognised content type, the input stream comes back as the output.
 */
using Calvora.Common.Logging;
using Calvora.Common.Utils;
using Calvora.EvtaVel.Data;
using Calvora.ServerFileStore;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Scheduler.ExternalDataHandler
{
    internal class IclientExternalDataHandler : ExternalDataHandler
    {
        private ExternalDataUpdateTracker updateTracker;
        private readonly List<ExternalDataSettings> externalDataSettings = new List<ExternalDataSettings>();
        public IclientExternalDataHandler(IServiceProvider scope, ExternalDataUpdateTracker updateTracker = null, ICalvoraLogger logger = null) : base(scope, logger)
        {
            this.updateTracker = updateTracker;
        }

        /// <summary>
        /// False without a tracker, because the null-propagated comparison null &gt; 0 is false.
        /// Setting the value writes it to every tracked update info; without a tracker it does
        /// nothing.
        /// </summary>
        public bool ReCheckRelatedFile
        {
            get
            {
                return updateTracker?.UpdateInfos.Where(u => u.CheckRelatedFile).Count() > 0;
            }
            set
            {
                updateTracker?.UpdateInfos.ForEach(u => { u.CheckRelatedFile = value; });
            }
        }

        public override bool ProcessFile
        {
            get
            {
                return true;
            }
        }

        public override async Task<DataHandlerReturn> ProcessAsync(ExternalFileInfo externalFileInfo, Stream inputStream, Stream outputStream = null)
        {
            // ProcessStreamWithTempFileAsync leaves the temp file at its end after copying, so it
            // must be rewound here.
            inputStream.Seek(0, SeekOrigin.Begin);
            return await ProcessDataAsync(externalFileInfo, inputStream, externalFileInfo.Provider, await GetContainer().ConfigureAwait(false), logger).ConfigureAwait(false);
        }

        private async Task<DataHandlerReturn> ProcessDataAsync(ExternalFileInfo externalFileInfo, Stream stream, BaseExternalProvider provider, IFileStoreContainer container, ICalvoraLogger logger = null)
        {
            DataHandlerReturn ret = new DataHandlerReturn();
            ret.OutputStream = stream;

            var contentType = provider.ContentType;

            IEnumerable<ExternalDataSettings> settings = GetSettings();

            List<UriMatcher> uriMatchers;
            // Related-file matchers come only from tracker-backed runs. Null matchers are dropped
            // and duplicates are removed using UriMatcher's equality.
            if (updateTracker != null)
            {
                uriMatchers = settings
                    .Select(s => UriMatcher.GetUriMatcher(s.RelatedUriMatcher, s.RelatedUriMatcherParameter))
                    .Where(m => m != null)
                    .Distinct()
                    .ToList();
            }
            else
            {
                uriMatchers = new List<UriMatcher>();
            }

            List<DataProcessor> dataProcessors = settings
                .Select(s => DataProcessor.GetDataProcessor(s.DataProcessor, s.DataProcessorParameter))
                .Where(m => m != null)
                .Distinct()
                .ToList();

            // Returning the input stream here makes the base class copy the temp file's content
            // into memory.
            if (!uriMatchers.Any() && !dataProcessors.Any())
            { return ret; }

            ExternalDataHandler dataHandler = null;
            // Example: "application/atom+xml" ends with "+xml" and selects the XML handler.
            if (contentType == "text/xml" || contentType == "application/xml" || contentType.EndsWith("+xml"))
            {
                dataHandler = new XmlDataHandler(scope, uriMatchers, dataProcessors, logger);
            }
            else if (contentType == "text/json" || contentType == "application/json")
            {
                dataHandler = new JsonDataHandler(scope, uriMatchers, dataProcessors, logger);
            }
            else if (contentType == "text/csv" || contentType == "text/plain")
            {
                dataHandler = new CsvDataHandler(scope, uriMatchers, dataProcessors, logger);
            }

            if (dataHandler != null)
            {
                // The nested handler writes into a fresh MemoryStream, and its result, including
                // its RelatedFiles, replaces ret.
                ret = await dataHandler.ProcessAsync(externalFileInfo, stream, new MemoryStream());
            }

            // Rewinds whichever stream is returned, either the nested output or the untouched
            // input, so the caller reads from the start.
            ret.OutputStream.Seek(0, SeekOrigin.Begin);

            return ret;
        }

        /// <summary>
        /// Combines settings from AddExternalDataSettings with those of every tracked update info
        /// and removes duplicates. Without a tracker, only the added settings are used.
        /// </summary>
        private IEnumerable<ExternalDataSettings> GetSettings()
        {
            IEnumerable<ExternalDataSettings> settings = externalDataSettings;
            if (updateTracker != null)
            {
                settings = settings.Concat(updateTracker.UpdateInfos.SelectMany(u => u.ExternalDataSettings)).Distinct().ToList();
            }

            return settings;
        }

        public void AddExternalDataSettings(ExternalDataSettings settings)
        {
            externalDataSettings.Add(settings);
        }
    }
}
