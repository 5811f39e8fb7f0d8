/*
 * Downloads one chosen version of a file group into the local file store, as the file-group form
 * of the shared download queue. DownloadFile marks the group as in progress and resolves the file
 * services and API client from the given session scope. It then picks the first version, in
 * priority order, that the media capabilities accept, and fetches it only when the store holds no
 * reference for that version. The mark is released in a finally block, so the group is unmarked
 * whether the download succeeds, is skipped or throws.
 */
using Calvora.Api.Client;
using Calvora.Common;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Files;
using Calvora.EvtaVel.Files;
using Calvora.EvtaVel.Iclient.Common;
using Calvora.EvtaVel.Iclient.Core.Repositories;
using Calvora.ServerFileStore;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.Iclient.Core;

public class FileGroupsDownloadQueue : BaseDownloadQueue<long, FileGroup>
{
    private readonly IMediaCapabilities mediaCapabilities;

    public FileGroupsDownloadQueue(ISessionProvider sessionProvider, IMediaCapabilities mediaCapabilities, ICalvoraLogger logger = null)
        : base(sessionProvider, logger)
    {
        this.mediaCapabilities = mediaCapabilities;
    }

    public override async Task DownloadFile(FileGroup fileGroup, ISession scope, CancellationToken cancellationToken = default)
    {
        // Marked before the try, so that the finally below always pairs with this call.
        AddToDownloadingFiles(fileGroup);

        try
        {
            var filesServices = scope.GetService(typeof(FilesServices)) as FilesServices;
            var filesClient = scope.GetService(typeof(IFilesClient)) as IFilesClient;
            // The original version's type steers the priority order; with no original it is null.
            var type = fileGroup.Versions.FirstOrDefault(v => v.IsOriginal)?.FileType;
            FileGroupVersion version = null;

            // Only groups in Available status get a version. Groups in any other status fall through
            // to the warning below and are skipped.
            if (fileGroup.Status == FileStatus.Available)
            {
                // The first argument is true unless the original is a video, so a group with no
                // original also gets true.
                var versionsByPriority = fileGroup.GetVersionsByPriority(type != FileType.Video, false);
                foreach (var versionToValidate in versionsByPriority)
                {
                    if (versionToValidate.FileType == FileType.Video)
                    {
                        // A video version is kept only when the decoding info reports Supported; a
                        // null result or false moves on to the next version.
                        var result = await mediaCapabilities.DecodingInfo(MediaCapabilitiesUtils.FileGroupVersionToMediaDecodingConfiguration(versionToValidate))
                            .ConfigureAwait(false);
                        if (result?.Supported == true)
                        {
                            version = versionToValidate;
                            break;
                        }
                    }
                    else if (versionToValidate.FileType == FileType.Image || versionToValidate.FileType == FileType.Pdf)
                    {
                        var valid = mediaCapabilities.ValidateFileVersion(versionToValidate);
                        if (!valid) continue;

                        version = versionToValidate;
                        break;
                    }
                    else
                    {
                        // Versions of any other type are taken as they are, with no check.
                        version = versionToValidate; 
                        break;
                    }
                }
            }

            if (version == null)
            {
                logger?.Log(LogLevel.Warning, $"No valid version for file group {fileGroup.Id}");
                return;
            }

            // An existing reference means this version is already stored, so nothing is
            // downloaded; no modification date is compared.
            var fileStoreReference = await filesServices.GetFileGroupVersionReferenceAsync(fileGroup.Guid, version.Name, 0).ConfigureAwait(false);
            if (fileStoreReference == null)
            {
                logger?.Log(LogLevel.Debug, "Downloading file group {FileGroup} - {VersionName}", fileGroup.Id, version.Name);
                try
                {
                    // A group missing from the mapping leaves referenceId at 0, and 0 or less is
                    // sent as null.
                    FileGroupRepository.KnownFileReferenceMappings.TryGetValue(fileGroup.Id, out var referenceId);
                    using var fileContent = await filesClient.GetFileGroupVersionContentAsync(fileGroup.Id, version.Name, referenceId > 0 ? referenceId : null, cancellationToken)
                        .ConfigureAwait(false);
                    await filesServices.SaveFileGroupVersionContentAsync(fileGroup, version.Name, fileContent.Stream).ConfigureAwait(false);
                }
                catch (CalvoraApiException e)
                {
                    // A 404 is only logged, which ends this download without an error; any other
                    // API error reaches the caller.
                    if (e.StatusCode == 404)
                        logger?.LogCode(LogCode.Api_File_NotFound, typeof(FileGroup), fileGroup.Id, e);
                    else
                        throw;
                }
            }
        }
        finally
        {
            ReleaseDownloadingFile(fileGroup);
        }
    }

    /// <summary>
    /// The queue's long key for a group is its Id.
    /// </summary>
    protected override long GetIdentifier(FileGroup element)
    {
        return element.Id;
    }
}
