/*
 * Downloads an external data source through a provider chosen by the URI scheme, optionally runs
 * the content through a subclass's ProcessAsync, and collects the related file names that
 * processing reports. DownloadFileAsync picks the provider and hands off to _DownloadFileAsync.
 * That method decides whether to skip an unchanged source, fetches the stream and passes it to
 * ProcessStreamAsync, which copies it to a temporary file when ProcessFile is true. Processed
 * output replaces ExternalFileInfo.Stream. Related names accumulate in the instance's list until
 * SaveRelatedFilesList writes them to the file store, whose container GetContainer resolves once
 * per instance and caches.
 */
using Calvora.Common.Logging;
using Calvora.Common.Threading;
using Calvora.Common.Utils;
using Calvora.EvtaVel.BusinessLayer.Data;
using Calvora.EvtaVel.Data;
using Calvora.ServerFileStore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Scheduler.ExternalDataHandler
{
    /// <summary>
    /// Subclasses supply ProcessFile and ProcessAsync. The XML and JSON handlers also call back
    /// into DownloadFileAsync on themselves to fetch related files, so they share this download
    /// path.
    /// </summary>
    public abstract class ExternalDataHandler
    {
        public const string LIST_FILE_EXTENSION = ".list";
        public const string FOLDER_MAIN_FILES = "main_files";
        public const string FOLDER_RELATED_FILES = "related_files";

        /// <summary>
        /// Set only by GetContainer; the subfolder overload of DownloadFileAsync reads it directly.
        /// </summary>
        private IFileStoreContainer _container;
        protected ICalvoraLogger logger;
        protected IServiceProvider scope;
        public abstract bool ProcessFile { get; }
        public List<string> RelatedFiles { get { return relatedFiles; } }
        /// <summary>
        /// Only appended to in this class, so one instance used for several downloads keeps the
        /// names from every earlier one.
        /// </summary>
        private List<string> relatedFiles = new List<string>();
        public abstract Task<DataHandlerReturn> ProcessAsync(ExternalFileInfo externalFileInfo, Stream inputStream, Stream outputStream = null);
        /// <summary>
        /// Static, so all handler instances share it; SaveRelatedFilesList enters and exits it
        /// keyed by the target file name around the upload.
        /// </summary>
        private static readonly RoundRobinLock roundRobinLock = new RoundRobinLock(10);

        public ExternalDataHandler(IServiceProvider scope, ICalvoraLogger logger = null)
        {
            this.scope = scope;
            this.logger = logger;
        }

        public class UniqueFileName
        {
            public string FileName { get; set; }
            public BaseExternalProvider Provider { get; set; }
        }

        /// <summary>
        /// Returns the provider together with its generated name so the caller can reuse the same
        /// provider for the download. It throws InvalidOperationException rather than returning
        /// null when no provider handles the scheme.
        /// </summary>
        public static UniqueFileName GetUniqueFileName(ICalvoraLogger logger, IServiceProvider scope, Uri uri, string requestHeaders, ExternalDataTypes? externalDataType = null)
        {
            BaseExternalProvider provider = GetProvider(logger, scope, uri, requestHeaders, externalDataType);
            if (provider == null)
            {
                throw new InvalidOperationException("Uri not supported " + uri.ToString());
            }
            string fileName = provider.GetUniqueFileName();
            return new UniqueFileName()
            {
                FileName = fileName,
                Provider = provider,
            };
        }

        /// <summary>
        /// The provider is chosen from the scheme alone, which Uri keeps in lower case. For http
        /// and https, ExternalHttpProvider is resolved from the scope and given the headers and the
        /// optional data type. For file, FileProvider gets only the URI, so headers and type are
        /// ignored. Any other scheme logs a warning and yields null.
        /// </summary>
        public static BaseExternalProvider GetProvider(ICalvoraLogger logger, IServiceProvider scope, Uri uri, string requestHeaders, ExternalDataTypes? externalDataType = null)
        {
            BaseExternalProvider provider = null;
            switch (uri.Scheme)
            {
                case "http":
                case "https":
                    provider = (ExternalHttpProvider)scope.GetService(typeof(ExternalHttpProvider));
                    provider.Uri = uri;
                    provider.RequestHeaders = requestHeaders;
                    if (externalDataType.HasValue)
                    {
                        provider.ExternalDataType = externalDataType.Value;
                    }
                    break;
                case "file":
                    provider = (FileProvider)scope.GetService(typeof(FileProvider));
                    provider.Uri = uri;
                    break;
            }

            if (provider == null)
            {
                logger?.Log(LogLevel.Warning, "No providers found for external data source: " + uri.ToString());
                return null;
            }
            return provider;
        }

        /// <summary>
        /// Overload for callers that know the previous date and version. The provider's current
        /// date and version are read first and stored on the result so _DownloadFileAsync can
        /// compare them with lastUpdate and lastVersion. Cancellation checked before the try
        /// propagates. Any exception inside the try, including a TaskCanceledException rethrown by
        /// _DownloadFileAsync, is caught and returned as DownloadError.
        /// </summary>
        public virtual async Task<ExternalFileInfo> DownloadFileAsync(Uri uri, bool reCheckRelatedFile, DateTimeOffset? lastUpdate, string lastVersion, string requestHeaders = null, ExternalDataTypes? externalDataType = null, CancellationToken cancellationToken = default)
        {
            BaseExternalProvider provider = GetProvider(logger, scope, uri, requestHeaders, externalDataType);
            cancellationToken.ThrowIfCancellationRequested();

            if (provider == null)
            {
                throw new InvalidOperationException("Uri not supported " + uri.ToString());
            }

            ExternalFileInfo externalFileInfo = new ExternalFileInfo()
            {
                Uri = uri,
                Provider = provider,
                RequestHeaders = requestHeaders,
                FileName = provider.GetUniqueFileName(),
                Stream = null,
                LastModificationDate = null,
            };

            try
            {
                (DateTimeOffset? modificationDate, string version) = await provider.GetLastUpdateAsync().ConfigureAwait(false);
                externalFileInfo.LastModificationDate = modificationDate;
                externalFileInfo.Version = version;

                ExternalFileInfo retExternalFileInfo = await _DownloadFileAsync(externalFileInfo, lastUpdate, lastVersion, provider, reCheckRelatedFile, cancellationToken).ConfigureAwait(false);
                // A skipped download also counts as success here, since _DownloadFileAsync marks
                // it Available.
                if (retExternalFileInfo.DataSourceStatus != DataSourceStatus.DownloadError)
                {
                    this.logger?.LogCode(LogCode.ExternalData_DownloadSuccess, uri.ToString());
                }

                return retExternalFileInfo;
            }
            catch (Exception ex)
            {
                logger?.Log(LogLevel.Warning, ex, "Failed to download external data {Uri}", uri);
                logger?.LogCode(LogCode.ExternalData_DownloadFailed, uri.ToString(), ex);
                externalFileInfo.DataSourceStatus = DataSourceStatus.DownloadError;
                return externalFileInfo;
            }
        }

        /// <summary>
        /// Overload used for related files. The modification date of the copy already in the store
        /// serves as lastUpdate, and no version is passed. A non-empty subFolder gets a trailing
        /// backslash, so "related_files" and "a.json" give "related_files\a.json".
        /// </summary>
        public virtual async Task<ExternalFileInfo> DownloadFileAsync(Uri uri, bool reCheckRelatedFile, DataSourceStatus oldStatus, string requestHeaders = null, ExternalDataTypes? externalDataType = null, CancellationToken cancellationToken = default, string subFolder = "")
        {
            UniqueFileName UniqueFileName = GetUniqueFileName(logger, scope, uri, requestHeaders, externalDataType);
            if (UniqueFileName == null)
            { return null; }
            if (string.IsNullOrEmpty(subFolder))
            {
                subFolder = string.Empty;
            }
            else if (!subFolder.EndsWith("\\"))
            {
                subFolder += "\\";
            }
            string fileName = subFolder + UniqueFileName.FileName;
            BaseExternalProvider provider = UniqueFileName.Provider;

            // Uses _container without calling GetContainer, so GetContainer must already have run
            // on this instance. A missing stored file gives a null date, and the provider then
            // receives no date.
            var container = await _container.GetFileAsync(fileName, true).ConfigureAwait(false);
            DateTimeOffset? modificationDate = container?.ModificationDate;

            cancellationToken.ThrowIfCancellationRequested();

            // LastModificationDate and Version stay unset and version is null, so the local skip
            // check in _DownloadFileAsync can never pass for this overload; the date only reaches
            // provider.GetStreamAsync.
            ExternalFileInfo externalFileInfo = new ExternalFileInfo()
            {
                Uri = uri,
                Provider = provider,
                RequestHeaders = requestHeaders,
                FileName = fileName,
                DataSourceStatus = oldStatus,
            };

            return await _DownloadFileAsync(externalFileInfo, modificationDate, null, provider, reCheckRelatedFile, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// The local skip applies only when the provider cannot send If-Modified-Since itself and a
        /// previous date exists. It skips when a known version equals the current one, or, with no
        /// version on either side, when the remote date is strictly older than lastUpdate. Example:
        /// lastUpdate 10:00, remote 09:00 and no versions gives Available without fetching; a
        /// remote date of 10:00 is not older, so it downloads.
        /// </summary>
        private async Task<ExternalFileInfo> _DownloadFileAsync(ExternalFileInfo externalFileInfo, DateTimeOffset? lastUpdate, string version, BaseExternalProvider provider, bool reCheckRelatedFile, CancellationToken cancellationToken)
        {
            if (!provider.SupportsIfModifiedSince && lastUpdate != null)
            {
                cancellationToken.ThrowIfCancellationRequested();
                if ((!string.IsNullOrEmpty(version) && externalFileInfo.Version == version) ||
                    (string.IsNullOrEmpty(version) && string.IsNullOrEmpty(externalFileInfo.Version) && externalFileInfo.LastModificationDate != null &&
                    externalFileInfo.LastModificationDate < lastUpdate))
                {
                    logger?.Log(LogLevel.Debug, "Skipped update of external data source because it has not been updated remotely: " + externalFileInfo.Uri.ToString());
                    externalFileInfo.DataSourceStatus = DataSourceStatus.Available;
                    return externalFileInfo;
                }
            }

            try
            {
                // The provider receives the date and version and may return null for unchanged
                // content. Only a non-null stream updates the date, version and ContentChanged and
                // is processed.
                Stream tempStream = await provider.GetStreamAsync(lastUpdate, version).ConfigureAwait(false);
                externalFileInfo.Stream = tempStream;
                cancellationToken.ThrowIfCancellationRequested();

                if (tempStream != null)
                {
                    // These values come from the provider after the fetch and replace those read
                    // by GetLastUpdateAsync.
                    externalFileInfo.LastModificationDate = provider.ModificationDate;
                    externalFileInfo.Version = provider.Version;
                }

                if (tempStream != null)
                {
                    externalFileInfo.ContentChanged = true;
                }
                if (tempStream != null)
                {
                    await ProcessStreamAsync(externalFileInfo, tempStream).ConfigureAwait(false);
                }
                else
                {
                    // Unchanged content is fetched again without conditions and passed straight to
                    // ProcessAsync, bypassing the temp-file path, so related files are revisited.
                    // The result is discarded, Stream stays null and ContentChanged stays false.
                    if (reCheckRelatedFile)
                    {
                        tempStream = await provider.GetStreamAsync(null, null).ConfigureAwait(false);
                        await ProcessAsync(externalFileInfo, tempStream).ConfigureAwait(false);
                    }

                    logger?.Log(LogLevel.Debug, "Skipped update of external data source because no content was returned: " + externalFileInfo.Uri.ToString());
                }
                externalFileInfo.DataSourceStatus = DataSourceStatus.Available;
            }
            catch (TaskCanceledException)
            {
                throw;
            }
            catch (System.Net.WebException webEx)
            {
                if (webEx.Status == System.Net.WebExceptionStatus.RequestCanceled)
                {
                    throw new TaskCanceledException(webEx.Message);
                }
                throw;
            }
            catch (Exception ex)
            {
                logger?.Log(LogLevel.Warning, ex, "Failed to update external data for url {0}", externalFileInfo.Uri.ToString());
                logger?.LogCode(LogCode.ExternalData_DownloadFailed, externalFileInfo.Uri.ToString());
                externalFileInfo.DataSourceStatus = DataSourceStatus.DownloadError;
                // The download is closed or unprocessed by now, so nothing of it is stored.
                externalFileInfo.Stream = null;
            }

            return externalFileInfo;
        }

        /// <summary>
        /// When ProcessFile is false nothing runs, so Stream remains the raw provider stream for
        /// the caller to store.
        /// </summary>
        protected virtual async Task ProcessStreamAsync(ExternalFileInfo externalFileInfo, Stream stream)
        {
            if (ProcessFile)
            {
                await ProcessStreamWithTempFileAsync(externalFileInfo, stream).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Gives ProcessAsync a seekable local copy. The provider stream is disposed after copying,
        /// and the finally block deletes the temp file even if processing throws.
        /// </summary>
        private async Task ProcessStreamWithTempFileAsync(ExternalFileInfo externalFileInfo, Stream stream)
        {
            // GetTempFileName creates the empty file, which is why FileMode.Open succeeds below.
            string tempFileName = Path.GetTempFileName();

            try
            {
                using (FileStream tempFile = File.Open(tempFileName, FileMode.Open, FileAccess.ReadWrite))
                {
                    using (stream)
                    {
                        stream.CopyTo(tempFile);
                    }

                    // After CopyTo the file is positioned at its end, so ProcessAsync
                    // implementations must rewind it, as the Iclient handler does.
                    DataHandlerReturn ret = await ProcessAsync(externalFileInfo, tempFile).ConfigureAwait(false);

                    // If the processor hands back the temp file itself, its content is copied to
                    // memory because the file is deleted on exit. Both are rewound, so the whole
                    // file is copied however far the processor read, and callers read from the start.
                    if (ret.OutputStream == tempFile)
                    {
                        MemoryStream tempUploadStream = new MemoryStream();
                        tempFile.Seek(0, SeekOrigin.Begin);
                        tempFile.CopyTo(tempUploadStream);
                        tempUploadStream.Seek(0, SeekOrigin.Begin);
                        externalFileInfo.Stream = tempUploadStream;
                    }
                    else
                    {
                        externalFileInfo.Stream = ret.OutputStream;
                    }
                    relatedFiles.AddRange(ret.RelatedFiles);
                }
            }
            finally
            {
                if (File.Exists(tempFileName))
                {
                    File.Delete(tempFileName);
                }
            }
        }

        /// <summary>
        /// Writes each related name on its own line to fileName plus ".list", passed through
        /// MakeValidFileName, in the ExternalData container. Encoding.UTF8 makes the writer emit a
        /// byte order mark first. With an empty list it returns without touching the store.
        /// </summary>
        public async Task SaveRelatedFilesList(string fileName)
        {
            if (relatedFiles.Count == 0)
            { return; }

            await roundRobinLock.EnterLockAsync(fileName).ConfigureAwait(false);
            try
            {
                using (MemoryStream outputStream = new MemoryStream())
                {
                    StreamWriter sw = new StreamWriter(outputStream, Encoding.UTF8);
                    relatedFiles.ForEach(rf => { sw.WriteLine(rf); });
                    sw.Flush();

                    // Rewinds so the upload reads from the first byte.
                    outputStream.Seek(0, SeekOrigin.Begin);

                    IFileStoreContainer container = await GetContainer().ConfigureAwait(false);

                    await container.UploadStreamAsync(outputStream, IoUtils.MakeValidFileName(fileName + LIST_FILE_EXTENSION)).ConfigureAwait(false);
                }
            }
            finally
            {
                await roundRobinLock.ExitLockAsync(fileName).ConfigureAwait(false);
            }
        }
        /// <summary>
        /// Resolves IFileStoreManager from the scope on first use and caches the container named
        /// ExternalData for later calls on this instance.
        /// </summary>
        protected async Task<IFileStoreContainer> GetContainer()
        {
            if (_container != null)
            { return _container; }

            IFileStoreManager fileStoreManager = (IFileStoreManager)scope.GetService(typeof(IFileStoreManager));
            _container = await fileStoreManager.GetContainerByName("ExternalData").ConfigureAwait(false);
            return _container;
        }
    }
}
