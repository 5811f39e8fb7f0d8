/*
 * Extends the generic repository for file records in two ways: deleting a record also removes its
 * stored files, and a parent lookup reports every kind of record that refers to a file.
 * DeleteAsync reloads the record through the base class and lets the base delete it. Only after a
 * confirmed database deletion of a file whose FileGroupId is 0 does it go to the store's Data
 * container to remove the main file, the thumbnail and the source file.
 * GetParentsTypeWithIdentifierAsync builds one query per referring table and hands each, with its
 * parent type, to the shared helper that fills one result list.
 */
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Microsoft.AspNetCore.Authorization;
using AutoMapper;

using Microsoft.EntityFrameworkCore;
using Calvora.EvtaVel.Files;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.ServerFileStore;
using Calvora.EvtaVel.Display;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    /// <summary>
    /// Repository for file records; the base class supplies the generic data access, and this class
    /// adds file-store cleanup and parent discovery.
    /// </summary>
    public class FileRepository : BaseJalbeNorRepository<EvtaVel.Files.File, DAL.Entities.File>
    {
       /// <summary>
       /// Used only in DeleteAsync, to reach the Data container that holds a record's stored files.
       /// </summary>
       private IFileStoreManager fileStoreManager;
       /// <summary>
       /// Static, so it is shared by every FileRepository instance in the process. When true, the
       /// main file is looked up by SimpleFileName instead of RealFileName; the thumbnail and
       /// source files are always looked up by their Real names.
       /// </summary>
       public static bool UseIdAsFileName { get; set; }
        

        public FileRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IFileStoreManager fileStoreManager, IUpdateNotifierService updateNotifierService = null, ILogger logger = null)
            : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        {
            this.fileStoreManager = fileStoreManager;
        }

   

        /// <summary>
        /// Returns the base class's delete result unchanged on every path, so file-store work never
        /// changes what the caller sees.
        /// </summary>
        public async override Task<DeleteResult> DeleteAsync(IBaseEntity resource, bool saveChanges = true)
        {
            // The record is reloaded by identifier because the caller's resource may not carry the
            // storage fields (FileGroupId, StorageInstanceId, file names) that the cleanup below
            // reads.
            var fileInDb = await base.GetAsync(resource.GetIdentifier()).ConfigureAwait(false) as EvtaVel.Files.File;

            // The database delete runs first; stored files are touched only when its result is
            // Deleted, so a refused or failed delete leaves the stored files in place.
            var isRemoved=await base.DeleteAsync(fileInDb, saveChanges).ConfigureAwait(false);
            if (isRemoved.Result == DeleteResultTypes.Deleted && fileInDb.FileGroupId == 0) // Not a virtual file
            {
                // A record with no StorageInstanceId is looked up in storage instance 0.
                var dataContainer = await fileStoreManager.GetContainerByName(Calvora.ServerFileStore.FileStoreBaseContainersName.Data, fileInDb.StorageInstanceId??0).ConfigureAwait(false);

                // With no Data container for that instance, nothing can be cleaned, and the
                // successful delete result is still returned.
                if(dataContainer == null)
                {
                    return isRemoved;
                }

                // Each file is checked for existence first, so a stored file that is already gone
                // is skipped instead of being fetched.
                if (await dataContainer.FileExistsAsync((UseIdAsFileName)?fileInDb.SimpleFileName:fileInDb.RealFileName).ConfigureAwait(false))
                {
                    var fsFile = await dataContainer.GetFileAsync((UseIdAsFileName) ? fileInDb.SimpleFileName : fileInDb.RealFileName, true).ConfigureAwait(false);
                    // DeleteFile is followed by PersistAsync on the same handle; the same pair of
                    // calls is used for the thumbnail and source files below.
                    fsFile.DeleteFile();

                    await fsFile.PersistAsync().ConfigureAwait(false);
                }

                // Thumbnail and source names are optional; an empty or null name skips that file
                // without a store call.
                if (!String.IsNullOrEmpty(fileInDb.RealThumbnailFileName) && await dataContainer.FileExistsAsync(fileInDb.RealThumbnailFileName).ConfigureAwait(false))
                {
                    var fsFile = await dataContainer.GetFileAsync(fileInDb.RealThumbnailFileName, true).ConfigureAwait(false);
                    fsFile.DeleteFile();

                    await fsFile.PersistAsync().ConfigureAwait(false);
                }
                if (!String.IsNullOrEmpty(fileInDb.RealSourceFileName) && await dataContainer.FileExistsAsync(fileInDb.RealSourceFileName).ConfigureAwait(false))
                {
                    var fsFile = await dataContainer.GetFileAsync(fileInDb.RealSourceFileName, true).ConfigureAwait(false);
                    fsFile.DeleteFile();

                    await fsFile.PersistAsync().ConfigureAwait(false);
                }
            }
            return isRemoved;
        }


        /// <summary>
        /// The identifier is unboxed to long in every query, so it must be a boxed long or the cast
        /// throws InvalidCastException. Each block below selects the id of a record that references
        /// this file and passes it to the helper with the type to report that id as.
        /// </summary>
        public async override Task<IList<Calvora.Common.DataHandler.TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            var parents = new List<Calvora.Common.DataHandler.TypeWithIdentifier>();

            // A clip row counts as a parent if it points at the file either as its linked file or
            // as its data file.
            var linkedQuery = _context.ExternalDataClips.Where(p => p.LinkedFileId == (long)identifier || p.DataNafileId == (long)identifier).Select(p => p.PlaylistElementId);
            await this._GetParentsTypeWithIdentifierAsync<long, Playlist.Clips.Clip>(linkedQuery, parents).ConfigureAwait(false);

            var componentConfigQuery = _context.ExternalDataComponentConfigs.Where(p => p.LinkedFileId == (long)identifier).Select(p => p.DisplayTemplateId);
            await this._GetParentsTypeWithIdentifierAsync<long, EvtaVel.Display.DisplayTemplateLink>(componentConfigQuery, parents).ConfigureAwait(false);

            var fileClipsQuery = _context.FileClips.Where(p => p.FileId == (long)identifier).Select(p => p.PlaylistElementId);
            await this._GetParentsTypeWithIdentifierAsync<long, Playlist.Clips.Clip>(fileClipsQuery, parents).ConfigureAwait(false);

            var templateFilesQuery = _context.TemplateFiles.Where(p => p.FileId == (long)identifier).Select(p => p.TemplateId);
            await this._GetParentsTypeWithIdentifierAsync<long, Template.TemplateDefinition>(templateFilesQuery, parents).ConfigureAwait(false);


            var messageInputValueQuery = _context.MessageInputValues.Where(p => p.FileId == (long)identifier).Select(p => p.MessageItemId);
            await this._GetParentsTypeWithIdentifierAsync<long, EvtaVel.Data.Messages.MessageItem>(messageInputValueQuery, parents).ConfigureAwait(false);

            var urgentMessageInputValueQuery = _context.PlayerUrgentMessageConfigInputValues.Where(p => p.FileId == (long)identifier).Select(p => p.PlayerUrgentMessageConfigId);
            await this._GetParentsTypeWithIdentifierAsync<long, EvtaVel.Data.Messages.UrgentMessageConfig>(urgentMessageInputValueQuery, parents).ConfigureAwait(false);

            var clipDynamicInputValuesQuery = _context.ClipDynamicInputValues.Where(p => p.FileId == (long)identifier).Select(p => p.PlaylistElementId);
            await this._GetParentsTypeWithIdentifierAsync<long, Playlist.Clips.Clip>(clipDynamicInputValuesQuery, parents).ConfigureAwait(false);

            var linkedClipQuery = _context.ExternalDataClips.Where(p => p.LinkedFileId == (long)identifier).Select(p => p.PlaylistElementId);
            await this._GetParentsTypeWithIdentifierAsync<long, Playlist.Clips.Clip>(linkedClipQuery, parents).ConfigureAwait(false);

            // Only parking clips whose DataNotAvailableFileId is set and equal to the file id are
            // reported as clip parents.
            var linkedParkingClipQuery = _context.ParkingClips.Where(p => p.DataNotAvailableFileId.HasValue && p.DataNotAvailableFileId == (long)identifier).Select(p => p.PlaylistElementId);
            await this._GetParentsTypeWithIdentifierAsync<long, Playlist.Clips.Clip>(linkedParkingClipQuery, parents).ConfigureAwait(false);



            var displayTemplateInputVaulesQuery = _context.PlayerDisplayTemplateDynamicInputValues.Where(p => p.FileId == (long)identifier).Select(p => p.PlayerDisplayTemplateId);
            await this._GetParentsTypeWithIdentifierAsync<long, EvtaVel.Display.DisplayTemplateLink>(displayTemplateInputVaulesQuery, parents).ConfigureAwait(false);

            var datasourceQuery = _context.TemplateDatasources.Where(p => p.SourceFileId == (long)identifier).Select(p => p.Id);
            await this._GetParentsTypeWithIdentifierAsync<long, Template.TemplateDataSource>(datasourceQuery, parents).ConfigureAwait(false);


            // A directory floor refers to a file through any of four image columns, one per
            // orientation, and is reported as a DirectoryMap parent.
            var floorQuery = _context.DirectoryFloors.Where(p => (p.FloorImageId == (long)identifier)||
                                                                 (p.FloorImageRotated180Id == (long)identifier) ||
                                                                 (p.FloorImageRotated270Id == (long)identifier)||
                                                                 (p.FloorImageRotated90Id == (long)identifier)).Select(p => p.Id);
            await this._GetParentsTypeWithIdentifierAsync<long, EvtaVel.Data.Directory.DirectoryMap>(floorQuery, parents).ConfigureAwait(false);

            var directoryRoomQuery = _context.DirectoryRooms.Where(p => p.ImageFileId == (long)identifier).Select(p => p.Id);
            await this._GetParentsTypeWithIdentifierAsync<long, EvtaVel.Data.Directory.DirectoryRoom>(directoryRoomQuery, parents).ConfigureAwait(false);

            var directoryDirectionQuery = _context.DirectoryDirections.Where(p => p.ImageId == (long)identifier).Select(p => p.Id);
            await this._GetParentsTypeWithIdentifierAsync<long, EvtaVel.Data.Directory.DirectoryEntry>(directoryDirectionQuery, parents).ConfigureAwait(false);

            var directoryOfferQuery = _context.DirectoryOffers.Where(p => p.ImageFileId == (long)identifier).Select(p => p.Id);
            await this._GetParentsTypeWithIdentifierAsync<long, EvtaVel.Data.Directory.DirectoryOffer>(directoryOfferQuery, parents).ConfigureAwait(false);

            // A partner matches if the file is its English or French image or its English or
            // French logo.
            var directoryPartnerQuery = _context.DirectoryPartners.Where(p => p.ImageEnFileId == (long)identifier || 
                                                                              p.ImageFrFileId == (long)identifier ||
                                                                              p.LogoEnFileId == (long)identifier ||
                                                                              p.LogoFrFileId == (long)identifier).Select(p => p.Id);
            await this._GetParentsTypeWithIdentifierAsync<long, EvtaVel.Data.Directory.DirectoryPartner>(directoryPartnerQuery, parents).ConfigureAwait(false);


            var directoryTenantQuery = _context.DirectoryTenants.Where(p => p.LogoEnId == (long)identifier ||
                                                                            p.LogoFrId == (long)identifier).Select(p => p.Id);
            await this._GetParentsTypeWithIdentifierAsync<long, EvtaVel.Data.Directory.DirectoryTenant>(directoryTenantQuery, parents).ConfigureAwait(false);



            var webComponentConfigQuery = _context.WebComponentConfigs.Where(p => p.DefaultFileId == (long)identifier).Select(p => p.Id);
            await this._GetParentsTypeWithIdentifierAsync<long, EvtaVel.Components.WebFrameComponent>(webComponentConfigQuery, parents).ConfigureAwait(false);


            // Unlike the other queries, this reads the file's own DataGroupId, skipping a null
            // group, and reports the group as the parent. It also passes true as the helper's
            // third argument.
            var dataGroupsQuery = _context.Files.Where(p => p.Id == (long)identifier&&p.DataGroupId!=null).Select(p =>(long) p.DataGroupId);
            await this._GetParentsTypeWithIdentifierAsync<long, Calvora.Common.DataGroup>(dataGroupsQuery, parents, true).ConfigureAwait(false);



            // Distinct makes a transport message item that has several contents using this file
            // appear once in this query's results.
            var transportMessageItemsQuery = _context.TransportMessageItemContents.Where(c => c.FileId == (long)identifier).Select(c => c.TransportMessageItemId).Distinct();
            await this._GetParentsTypeWithIdentifierAsync<long, EvtaVel.Data.Transport.TransportMessageItem>(transportMessageItemsQuery, parents).ConfigureAwait(false);

            var textToSpeechQuery = _context.TextToSpeechComponentConfigs.Where(c => c.LexiconFileId == (long)identifier).Select(c=>c.Id);
            await this._GetParentsTypeWithIdentifierAsync<long, EvtaVel.TextToSpeech.TextToSpeechComponent>(textToSpeechQuery, parents).ConfigureAwait(false);

            // The list holds whatever the helper appended for each query, in the order the queries
            // ran.
            return parents;
           

        }

    }
}
