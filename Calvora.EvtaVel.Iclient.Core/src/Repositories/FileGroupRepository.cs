/*
 * Loads and saves FileGroup entities, looking up a version number for each file reference in a
 * static map shared by every instance. A group read through the files client is marked Unchanged
 * together with its versions, and it goes to the download queue when its status is
 * WaitingForConversion. A group read through the files services is marked Added. Saves go through
 * the files services, which get a GodIdentity at construction.
 */
using Calvora.Api.Client;
using Calvora.Common;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer;
using Calvora.EvtaVel.BusinessLayer.Files;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.Files;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iclient.Core.Repositories
{
    public class FileGroupRepository : BaseIClientRepository<FileGroup>
    {
        /// <summary>
        /// Static and concurrent, so all repositories and threads share one map from file reference
        /// to version; this class only reads it.
        /// </summary>
        public static ConcurrentDictionary<long, long> KnownFileReferenceMappings = new();

        private readonly FileGroupsDownloadQueue fileGroupsDownloadQueue;

        private IFilesClient _filesClient;
        private FilesServices _filesServices;

        public FileGroupRepository(IFilesClient filesClient, FilesServices filesServices, FileGroupsDownloadQueue fileGroupsDownloadQueue, ICalvoraLogger logger = null) : base(logger)
        {
            _filesClient = filesClient;
            _filesServices = filesServices;
            _filesServices.AttachIdentity(new GodIdentity());
            this.fileGroupsDownloadQueue = fileGroupsDownloadQueue;
        }

        protected override async Task<IBaseEntity> _FetchAsync(object identifier, CancellationToken cancellationToken)
        {
            long fileReference = Convert.ToInt64(identifier);
            // A missing key leaves fileReferenceVersion at 0. Example: with 17→3 stored, id 17
            // asks for version 3, while an unknown id 18 asks for version 0.
            KnownFileReferenceMappings.TryGetValue(fileReference, out var fileReferenceVersion);

            var fileGroup = await _filesClient.GetFileGroupAsync(fileReference, fileReferenceVersion, cancellationToken).ConfigureAwait(false);

            if (fileGroup != null)
            {
                SetEntityState(fileGroup, EntityState.Unchanged);
                // Only groups waiting for conversion are queued, but the group is returned either way.
                if (fileGroup.Status == FileStatus.WaitingForConversion)
                {
                    fileGroupsDownloadQueue.DownloadFile(fileGroup);
                }
            }


            return fileGroup;
        }

        protected override async Task<IBaseEntity> _GetAsync(object identifier, CancellationToken cancellationToken)
        {
            // Always asks the services for version 0, without consulting
            // KnownFileReferenceMappings.
            FileGroup fileGroup = await _filesServices.GetFileGroup(Convert.ToInt64(identifier), 0).ConfigureAwait(false);
            if (fileGroup != null)
            {
                SetEntityState(fileGroup, EntityState.Added);
            }
            return fileGroup;
        }
        /// <summary>
        /// Versions is iterated without a null check, so it must be non-null here.
        /// </summary>
        public static void SetEntityState(FileGroup fileGroup, EntityState state)
        {
            fileGroup.EntityState = state;
            foreach (var fileGroupVersion in fileGroup.Versions)
            {
                fileGroupVersion.EntityState = state;
            }
        }
        protected override async Task<SaveResult> _PersistAsync(IBaseEntity resource, System.Collections.Generic.IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            return await _filesServices.SaveFileGroupAsync((FileGroup)resource, resourcesToDelete, true).ConfigureAwait(false);

        }




    }
}
