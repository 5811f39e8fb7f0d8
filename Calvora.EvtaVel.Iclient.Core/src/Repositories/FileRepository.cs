/*
 * Loads single File entities either from the files API (Fetch) or from the local files services
 * (Get), and saves them through the local services. Both read paths record a file's group link in
 * the shared static map FileGroupRepository.KnownFileReferenceMappings, with the file group id as
 * key and the file id as value. A fetched file that belongs to no group is handed to the download
 * queue instead. The constructor attaches a new GodIdentity to the files services.
 */
using System;
using System.Threading.Tasks;
using Calvora.Api.Client;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Files;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.Files;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.Iclient.Core.Repositories
{
    public class FileRepository : BaseIClientRepository<File>
    {
        /// <summary>
        /// Queue that receives fetched files that have no file group; it is passed in through the
        /// constructor and not created here.
        /// </summary>
        private readonly FilesDownloadQueue filesDownloadQueue;

        private IFilesClient _filesClient;
        private FilesServices _filesServices;

        public FileRepository(IFilesClient filesClient, FilesServices filesServices, FilesDownloadQueue filesDownloadQueue, ICalvoraLogger logger = null) : base(logger)
        {
            _filesClient = filesClient;
            _filesServices = filesServices;

            _filesServices.AttachIdentity(new GodIdentity());

            this.filesDownloadQueue = filesDownloadQueue;
        }

        protected override async Task<IBaseEntity> _FetchAsync(object identifier, System.Threading.CancellationToken cancellationToken)
        {
            var file = await _filesClient.GetFileInfoAsync(Convert.ToInt64(identifier), cancellationToken).ConfigureAwait(false);
            if (file != null)
            {
                // The fetched entity is returned with DataGroupId set to 0, whatever value the API
                // sent.
                file.DataGroupId = 0;
                // Group id 0 means the file stands alone, so it goes to the download queue. Any
                // other value only updates the group mapping and queues nothing.
                if (file.FileGroupId == 0)
                {
                    filesDownloadQueue.DownloadFile(file);
                }
                else
                {
                    // AddOrUpdate makes the latest file win. If group 7 maps to file 42 and file
                    // 43 of group 7 is then fetched, the entry becomes 7 -> 43.
                    FileGroupRepository.KnownFileReferenceMappings.AddOrUpdate(file.FileGroupId, file.Id, (val1, val2) =>
                    {
                        return file.Id;
                    });
                }
            }
            return file;
        }

        protected override async Task<IBaseEntity> _GetAsync(object identifier, System.Threading.CancellationToken cancellationToken)
        {
            var file = await _filesServices.GetFile(Convert.ToInt64(identifier), false).ConfigureAwait(false);
            // The null-conditional comparison is false when no file was found, so a missing file
            // leaves the mapping untouched. Only positive group ids are recorded, and nothing is
            // queued for download on this path.
            if (file?.FileGroupId > 0)
            {
                FileGroupRepository.KnownFileReferenceMappings.AddOrUpdate(file.FileGroupId, file.Id, (val1, val2) =>
                {
                    return file.Id;
                });
            }

            return file;
        }

        protected override async Task<SaveResult> _PersistAsync(IBaseEntity resource, System.Collections.Generic.IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            // The resource must be a File, because the cast throws InvalidCastException for any
            // other entity before the save runs.
            return await _filesServices.SaveFileAsync((File)resource, resourcesToDelete, true).ConfigureAwait(false);
        }
    }
}
