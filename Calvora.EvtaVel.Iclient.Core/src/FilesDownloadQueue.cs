/*
 * Downloads file content into the local file store, as the single-file form of the shared download
 * queue. DownloadFile marks the file as in progress and resolves services from the session scope.
 * It fetches content only when the stored copy is missing or older than the file's LastUpdate, and
 * it releases the mark in finally on every path.
 */
using Calvora.Api.Client;
using Calvora.Common;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Files;
using Calvora.EvtaVel.Files;
using Calvora.EvtaVel.Iclient.Common;
using Microsoft.Extensions.Logging;
using File = Calvora.EvtaVel.Files.File;

namespace Calvora.EvtaVel.Iclient.Core;

public class FilesDownloadQueue : BaseDownloadQueue<long, File>
{
    public FilesDownloadQueue(ISessionProvider sessionProvider, ICalvoraLogger logger = null)
        : base(sessionProvider, logger)
    {
    }

    public override async Task DownloadFile(File file, ISession scope, CancellationToken cancellationToken = default)
    {
        AddToDownloadingFiles(file);

        try
        {
            var filesServices = scope.GetService(typeof(FilesServices)) as FilesServices;
            var filesClient = scope.GetService(typeof(IFilesClient)) as IFilesClient;

			var fileStoreReference = await filesServices.GetFileReferenceAsync(file).ConfigureAwait(false);
            // A stored copy dated 10:00 for a file updated at 10:05 is fetched again; equal dates
            // are skipped.
            if (fileStoreReference == null || fileStoreReference.ModificationDate < file.LastUpdate)
            {
                logger?.Log(LogLevel.Debug, "Downloading file {File}", file.RealFileName);
                try
                {
                    using var fileContent = await filesClient.GetFileContentAsync(file.Id, cancellationToken).ConfigureAwait(false);
                    await filesServices.SaveFileContentAsync(file, fileContent.Stream).ConfigureAwait(false);
                }
                catch (CalvoraApiException e)
                {
                    // A 404 is logged and swallowed; other API errors reach the caller after the
                    // finally runs.
                    if (e.StatusCode == 404)
                        logger?.LogCode(LogCode.Api_File_NotFound, typeof(File), file.Id, e);
                    else
                        throw;
                }
            }
        }
        finally
        {
            ReleaseDownloadingFile(file);
        }
    }

    protected override long GetIdentifier(File element)
    {
        return element.Id;
    }
}
