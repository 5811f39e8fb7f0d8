/*
 * Manages uploaded files and their stored content. It checks extensions against a fixed table,
 * probes media with FFmpeg, and gathers image, PDF, video and audio uploads into file groups that
 * hold an original plus converted versions. Grouped content is written to file store containers
 * under keys of the form filegroups/{guid}/{version name}; other files are stored under a name
 * taken from the File entity. UploadFiles unpacks zip archives and passes each entry, or each
 * plain upload, to SaveFileAsync. SaveFileAsync maps the folder part of the path to nested data
 * groups, builds and uploads versions, and persists the record. Public members check the current
 * Identity, then call underscore-prefixed internal twins that do no check of their own.
 */
using AutoMapper;
using CsvHelper;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Utils;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.BusinessLayer.Data.Messages;
using Calvora.EvtaVel.BusinessLayer.FFmpeg;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.BusinessLayer.MediaConversion;
using Calvora.EvtaVel.BusinessLayer.Repositories;
using Calvora.EvtaVel.BusinessLayer.Util;
using Calvora.EvtaVel.Files;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.ServerFileStore;
using Microsoft.EntityFrameworkCore;
using System.Security.Claims;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using System.Threading.Tasks;
using System.IO.Compression;
using System.Xml;
using File = System.IO.File;

namespace Calvora.EvtaVel.BusinessLayer.Files
{
    /// <summary>
    /// Gets the EF context, mapper, authorization service, hierarchy services, repository provider,
    /// file store manager and resource manager from its base class, and uses them through the
    /// underscore fields seen below. Methods that return SaveResults report most validation
    /// failures per input index instead of throwing. Storage failures, folder-creation failures and
    /// authorization failures outside the upload loop still throw.
    /// </summary>
    public class FilesServices : EvvavioBaseServices
    {
        /// <summary>
        /// Queried again on every SaveFileAsync call for IVideoConverter, IImageConverter and
        /// IVideoThumbnailProvider. Any of these may be unregistered. A missing service turns off
        /// the matching conversion or thumbnail path rather than failing here.
        /// </summary>
        private readonly IServiceProvider serviceProvider;

        /// <summary>
        /// List of supported file extensions associated with content and a virtual path format.
        /// </summary>
        private static List<FileExtension> supportedFileExtensions = new List<FileExtension>()
        {
            new FileExtension(".xlsx", FileType.Spreadsheet, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"),
            new FileExtension(".csv", FileType.CSV, "text/csv"),
            new FileExtension(".xml", FileType.XML, "application/xml"),
		    new FileExtension(".json", FileType.JSON, "application/json"),
            new FileExtension(".pdf", FileType.Pdf, "application/pdf"),
            new FileExtension(".jpg", FileType.Image, "image/jpeg", true, false, ThumbnailType.Image),
            new FileExtension(".jpeg", FileType.Image, "image/jpeg", true, false, ThumbnailType.Image),
            new FileExtension(".png", FileType.Image, "image/png", true, false, ThumbnailType.Image),
            new FileExtension(".png", FileType.Image, "image/apng", true, false, ThumbnailType.Image),
            new FileExtension(".gif", FileType.Image, "image/gif", true, false, ThumbnailType.Image),
            new FileExtension(".svg", FileType.Image, "image/svg+xml", false, false, ThumbnailType.Svg),
            new FileExtension(".bmp", FileType.Image, "image/bmp", true, true, ThumbnailType.Image),
            new FileExtension(".tiff", FileType.Image, "image/tiff", true, true, ThumbnailType.Image),
            new FileExtension(".tif", FileType.Image, "image/tiff", true, true, ThumbnailType.Image),
            new FileExtension(".webp", FileType.Image, "image/webp", true, false, ThumbnailType.Image),
            new FileExtension(".avif", FileType.Image, "image/avif", true, false, ThumbnailType.Image),
            new FileExtension(".jxl", FileType.Image, "image/jxl", true, false, ThumbnailType.Image),
            new FileExtension(".heif", FileType.Image, "image/heif", true, false, ThumbnailType.Image),
            new FileExtension(".heic", FileType.Image, "image/heif", true, false, ThumbnailType.Image),
            new FileExtension(".mp4", FileType.Video, "video/mp4", true, false, ThumbnailType.Image),
            new FileExtension(".flv", FileType.Video, "video/x-flv", true, true, ThumbnailType.Image),
            new FileExtension(".mxf", FileType.Video, "application/mxf", true, true, ThumbnailType.Image),
            new FileExtension(".ts", FileType.Video, "video/mp2t", true, true, ThumbnailType.Image),
            new FileExtension(".3gp", FileType.Video, "video/3gpp", true, true, ThumbnailType.Image),
            new FileExtension(".3gpp", FileType.Video, "video/3gpp", true, true, ThumbnailType.Image),
            new FileExtension(".mpg", FileType.Video, "video/mpeg", true, true, ThumbnailType.Image),
            new FileExtension(".wmv", FileType.Video, "video/x-ms-wmv", true, true, ThumbnailType.Image),
            new FileExtension(".asf", FileType.Video, "video/x-ms-asf", true, true, ThumbnailType.Image),
            new FileExtension(".avi", FileType.Video, "video/x-msvideo", true, true, ThumbnailType.Image),
            new FileExtension(".m4v", FileType.Video, "video/x-m4v", true, false, ThumbnailType.Image),
            new FileExtension(".mkv", FileType.Video, "video/x-matroska", true, true, ThumbnailType.Image),
            new FileExtension(".mov", FileType.Video, "video/quicktime", true, true, ThumbnailType.Image),
		    new FileExtension(".webm", FileType.Video, "video/webm", true, false, ThumbnailType.Image),
		    new FileExtension(".ogv", FileType.Video, "video/ogg", true, true, ThumbnailType.Image),
            new FileExtension(".qt", FileType.Video, "video/quicktime", true, true, ThumbnailType.Image),
            new FileExtension(".rm", FileType.Video, "application/vnd.rn-realmedia", true, true, ThumbnailType.Image),
            new FileExtension(".f4v", FileType.Video, "video/x-f4v", true, true, ThumbnailType.Image),
            new FileExtension(".mts", FileType.Video, "video/mp2t", true, true, ThumbnailType.Image),
            new FileExtension(".m2ts", FileType.Video, "video/mp2t", true, true, ThumbnailType.Image),
            new FileExtension(".vob", FileType.Video, "video/dvd", true, true, ThumbnailType.Image),
            new FileExtension(".wav", FileType.Audio, "audio/wav", true),
            new FileExtension(".m4a", FileType.Audio, "audio/mp4", true),
            new FileExtension(".mp3", FileType.Audio, "audio/mpeg", true),
            new FileExtension(".ogg", FileType.Audio, "audio/ogg", true),
            new FileExtension(".flac", FileType.Audio, "audio/flac", true),
            new FileExtension(".zip", FileType.Archive, "application/zip"),
            new FileExtension(".epk", FileType.PlayerFirmware, "application/octet-stream"),
            new FileExtension(".bem", FileType.PlayerFirmware, "application/octet-stream"),
            new FileExtension(".bsfw", FileType.PlayerFirmware, "application/octet-stream"),
            new FileExtension(".xz", FileType.PlayerFirmware, "application/x-xz"),
        };

        /// <summary>
        /// List of supported file extensions associated with content and a virtual path format.
        /// </summary>
        public static IEnumerable<FileExtension> SupportedFileExtensions
        {
            get
            {
                // Returns the shared static list itself, so every lookup in this class sees the
                // same entries in the same order. FirstOrDefault lookups take the first match,
                // which for the two .png rows is the image/png one.
                return supportedFileExtensions;
            }
        }

        /// <summary>
        /// List of audio file extensions
        /// </summary>
        public static IEnumerable<FileExtension> SupportedAudioFileExtensions
        {
            get
            {
                // Filtered lazily on each enumeration. It yields the five audio rows: .wav, .m4a,
                // .mp3, .ogg and .flac.
                return supportedFileExtensions.Where(f => f.FileType == FileType.Audio);
            }
        }

        /// <summary>
        /// List of video file extensions
        /// </summary>
        public static IEnumerable<FileExtension> SupportedVideoFileExtensions
        {
            get
            {
                // Re-evaluated each time it is enumerated. All video rows share the Image
                // thumbnail type, so the filter only looks at FileType.
                return supportedFileExtensions.Where(f => f.FileType == FileType.Video);
            }
        }

        /// <summary>
        /// List of archive file extensions
        /// </summary>
        public static IEnumerable<FileExtension> SupportedArchiveFileExtensions
        {
            get
            {
                // Only the .zip row matches. It is also the only type that UploadFiles unpacks
                // instead of storing as a file.
                return supportedFileExtensions.Where(f => f.FileType == FileType.Archive);
            }
        }

        /// <summary>
        /// List of media file extensions
        /// </summary>
        public static IEnumerable<FileExtension> SupportedMediaFileExtensions
        {
            get
            {
                // Selects the rows whose ParseInformation flag is set. SaveFileAsync probes
                // exactly these types with FFmpeg, and disposes their input stream once a local
                // copy exists.
                return supportedFileExtensions.Where(f => f.ParseInformation == true);
            }
        }

        /// <summary>
        /// List of media file extensions that can be used as clips
        /// </summary>
        public static IEnumerable<FileExtension> SupportedMediaClipFileExtensions
        {
            get
            {
                // Covers every image, video, PDF and audio row. These are the same four types for
                // which SaveFileAsync builds a file group with an original version.
                return supportedFileExtensions.Where(f => f.FileType == FileType.Image
                    || f.FileType == FileType.Video
                    || f.FileType == FileType.Pdf
                    || f.FileType == FileType.Audio);
            }
        }

        /// <summary>
        /// Kept apart from supportedFileExtensions and not derived from it. It lists entries such
        /// as .dds, .psd or .tga that have no row there, and lacks .webp, .avif, .heic and others
        /// that do have one. The two lists can therefore disagree about what counts as an image.
        /// </summary>
        public static List<string> ImageFileExt = new List<string> {".bmp", ".dds", ".dng", ".gif", ".jpg", ".jpeg", ".png", ".psd", ".pspimage", ".tga", ".thm", ".tif", ".yuv" };

        /// <summary>
        /// Passes all shared dependencies on to the base constructor, with its two trailing
        /// arguments set to null. hierarchyServices and resourceManager are optional here, but the
        /// upload, folder and error-message paths below read them directly.
        /// </summary>
        public FilesServices(DAL.Entities.IxraNix context, IAuthorizationService authorizationService, IFileStoreManager fileStoreManager, IRepositoryProvider repostioryProvider,
            IMapper mapper, IServiceProvider serviceProvider, HierarchyServices hierarchyServices = null, ResourceManager resourceManager = null)
            : base(context, authorizationService, mapper, hierarchyServices, fileStoreManager, repostioryProvider, resourceManager, null, null)
        {
            this.serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Delete file entity
        /// </summary>
        /// <param name="fileId">Identifier of file</param>
        /// <param name="forceDelete">Whether to delete resources using the file</param>
        /// <returns>Result of the operation</returns>
        public async Task<DeleteResult> DeleteFileAsync(long fileId, bool forceDelete = false)
        {
            // Only the Id is set. The same stub entity serves both the delete access check and the
            // final repository delete.
            var file = new Calvora.EvtaVel.Files.File { Id = fileId };

            // Throws before any clip, message or file row is touched when the caller may not
            // delete the file.
            await CheckAccessToEntityAsync(file, Operations.Delete).ConfigureAwait(false);

            // With forceDelete, playlist elements that reference the file are deleted and messages
            // that use it are disabled first. Without it, only the file delete runs.
            if (forceDelete)
            {
                // Ids of playlist elements whose file clip points at this file.
                var clips = await _context.PlaylistElements
                    .Where(f => f.FileClip.FileId == fileId)
                    .Select(f => f.Id).ToListAsync().ConfigureAwait(false);

                // idsList is the same List instance as clips. The playlist element ids of external
                // data clips linked to the file, added next, therefore also end up in the foreach
                // over clips below.
                var idsList = clips;
                idsList.AddRange(await _context.ExternalDataClips
                    .Where(f => f.LinkedFileId == fileId)
                    .Select(f => f.PlaylistElementId).ToListAsync().ConfigureAwait(false));

                // Each id is wrapped in a stub Clip, and all deletes go through the Clip
                // repository inside one batch.
                var clipRepo = _repositoryProvider.GetRepository(typeof(Clip));

                clipRepo.BeginBatch();

                foreach (var id in clips)
                {
                    await clipRepo.DeleteAsync(new Clip { Id = id }).ConfigureAwait(false);
                }

                // The outcome is judged only from the result EndBatch returns. A failed batch
                // throws before messages are disabled and before the file itself is deleted.
                if ((await clipRepo.EndBatch().ConfigureAwait(false)).Result == SaveResultTypes.Failed)
                {
                    throw new InvalidOperationException("Failed to force delete file");
                }

                // Runs only after the clip deletions succeeded.
                await MessagesServices.DisableMessagesUsingFileAsync(fileId, _repositoryProvider, _mapper, _context).ConfigureAwait(false);
            }

            // The returned DeleteResult is whatever the File repository reports for the stub.
            return await _repositoryProvider.GetRepository(typeof(Calvora.EvtaVel.Files.File))
                .DeleteAsync(file).ConfigureAwait(false);
        }

        /// <summary>
        /// Delete file group entity
        /// </summary>
        /// <param name="fileGroupId">Identifier of file group</param>
        /// <returns>Result of the operation</returns>
        public async Task<DeleteResult> DeleteFileGroupAsync(long fileGroupId)
        {
            var fileGroup = new FileGroup { Id = fileGroupId };

            // The access check runs before the delete. The group is addressed only by its Id.
            await CheckAccessToEntityAsync(fileGroup, Operations.Delete).ConfigureAwait(false);

            return await _repositoryProvider.GetRepository(typeof(FileGroup))
                .DeleteAsync(fileGroup).ConfigureAwait(false);
        }

        /// <summary>
        /// Get all files
        /// </summary>
        /// <returns>Collection of File</returns>
        public async Task<IEnumerable<Calvora.EvtaVel.Files.File>> GetFilesAsync()
        {
            // Loads every file row, with no folder filter and no authorization check, and maps the
            // whole list in one call.
            var files = await _context.Files.ToListAsync().ConfigureAwait(false);

            return _mapper.Map<List<DAL.Entities.File>, List<Calvora.EvtaVel.Files.File>>(files);
        }

        /// <summary>
        /// Get files that are not linked to anything
        /// </summary>
        /// <returns>List of unused file entities</returns>
        public async Task<IEnumerable<Calvora.EvtaVel.Files.File>> GetFilesUnusedAsync()
        {
            // Uses reflection to find every navigation property of the File entity whose declared
            // type is exactly ICollection<T>. Properties typed as List<T> or IEnumerable<T> are
            // not picked up.
            var collectionsProperties = typeof(DAL.Entities.File).GetProperties()
                .Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(ICollection<>)).ToList();

            var filesQuery = _context.Files.AsQueryable();

            // Adds an Include by property name for each such collection, so one query loads all of
            // them.
            collectionsProperties.ForEach(p => filesQuery = filesQuery.Include(p.Name));

            var files = new List<DAL.Entities.File>();

            // Filtering happens in memory after every file and all of its included collections
            // have been loaded. A file is kept only when each collection is empty, so a single
            // related row in any one of them, such as one playlist clip, excludes it.
            files = (await filesQuery.ToListAsync().ConfigureAwait(false))
                .Where(f => collectionsProperties.Where(p => (p.GetValue(f) as System.Collections.IEnumerable).Cast<object>().Count() > 0).Count() == 0).ToList();

            return _mapper.Map<List<DAL.Entities.File>, List<Calvora.EvtaVel.Files.File>>(files);
        }

        /// <summary>
        /// Get file groups that are not linked to any file
        /// </summary>
        /// <returns>List of unused file group entities</returns>
        public async Task<IEnumerable<Calvora.EvtaVel.Files.FileGroup>> GetFileGroupsUnusedAsync()
        {
            var collectionsProperties = typeof(DAL.Entities.FileGroup).GetProperties()
                .Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(ICollection<>)).ToList();

            // Only the Files navigation is consulted. A group is returned when no file points at
            // it, whatever else may refer to it.
            var fileGroups = await _context.FileGroups.Where(g => !g.Files.Any()).ToListAsync().ConfigureAwait(false);

            return _mapper.Map<List<DAL.Entities.FileGroup>, List<Calvora.EvtaVel.Files.FileGroup>>(fileGroups);
        }

        public async Task<Calvora.EvtaVel.Files.File> GetFile(long fileId, bool includeFileGroup = false)
        {
            // Authorization is evaluated on a stub File carrying only the Id, before anything is
            // loaded from the database.
            var authorizationResult = await _authorizationService.AuthorizeAsync(Identity.User, new Calvora.EvtaVel.Files.File
            {
                Id = fileId
            }, GetJalbeNorAuthorizationRequirement(Operations.Read)).ConfigureAwait(false);

            if (!authorizationResult.Succeeded)
            {
                throw new AuthorizationException(nameof(Calvora.EvtaVel.Files.File), fileId.ToString(), Operations.Read);
            }

            // The internal twin below does the actual load and the mapping.
            return await _GetFile(fileId, includeFileGroup).ConfigureAwait(false);
        }

        /// <summary>
        /// Does no authorization check. CopyFileAsync with validateAccess false and the reference
        /// helpers rely on this.
        /// </summary>
        internal async Task<Calvora.EvtaVel.Files.File> _GetFile(long fileId, bool includeFileGroup = false)
        {
            IQueryable<DAL.Entities.File> query = _context.Files;
            if (includeFileGroup)
            {
                // Only when asked are the group and its version rows part of the query. The path
                // resolution in _GetFileReferenceAsync needs them.
                query = query.Include(f => f.FileGroup).ThenInclude(f => f.FileGroupsVersions);
            }

            // For an unknown id, FirstOrDefault yields null, which is passed to the mapper
            // unchanged.
            var file = await query.FirstOrDefaultAsync(f => f.Id == fileId).ConfigureAwait(false);

            return _mapper.Map<DAL.Entities.File, Calvora.EvtaVel.Files.File>(file);
        }

        public async Task<FileGroup> GetFileGroup(long fileGroupId, long fileId = 0)
        {
            // Access is granted if either check passes: first as a read of the given file inside
            // this group, then as a read of the group itself.
            var authorizationResult = false;
            // A fileId of 0, the default, skips the file-based check and goes straight to the
            // group check.
            if (fileId > 0)
            {
                authorizationResult = (await _authorizationService.AuthorizeAsync(Identity.User, new Calvora.EvtaVel.Files.File
                {
                    Id = fileId,
                    FileGroupId = fileGroupId
                }, GetJalbeNorAuthorizationRequirement(Operations.Read)).ConfigureAwait(false)).Succeeded;
            }

            if (!authorizationResult)
            {
                // Fallback check against a stub FileGroup carrying only the Id.
                authorizationResult = (await _authorizationService.AuthorizeAsync(Identity.User, new FileGroup
                {
                    Id = fileGroupId
                }, GetJalbeNorAuthorizationRequirement(Operations.Read)).ConfigureAwait(false)).Succeeded;
            }

            if (!authorizationResult)
            {
                // Reported against the group id even when a fileId was given.
                throw new AuthorizationException(nameof(FileGroup), fileGroupId.ToString(), Operations.Read);
            }

            return await _GetFileGroup(fileGroupId).ConfigureAwait(false);
        }

        /// <summary>
        /// With a versionName, the group is reached through its version row. The result is null
        /// unless a version with exactly that name exists in that group, and the group's version
        /// list is not included in that branch. Without a name, the group is loaded together with
        /// all its versions.
        /// </summary>
        internal async Task<FileGroup> _GetFileGroup(long fileGroupId, string versionName = null)
        {
            DAL.Entities.FileGroup fileGroup;
            if (!string.IsNullOrEmpty(versionName))
            {
                fileGroup = (await _context.FilesGroupsVersions
                .Where(v => v.FileGroupId == fileGroupId && v.Name == versionName)
                .Include(v => v.FileGroup)
                .FirstOrDefaultAsync().ConfigureAwait(false))?.FileGroup;
            }
            else
            {
                fileGroup = await _context.FileGroups
                    .Where(v => v.Id == fileGroupId)
                    .Include(v => v.FileGroupsVersions)
                    .FirstOrDefaultAsync().ConfigureAwait(false);
            }
            return _mapper.Map<DAL.Entities.FileGroup, FileGroup>(fileGroup);
        }

        internal async Task<Calvora.EvtaVel.Files.File> _GetFileByFilename(string filename, long dataGroupId)
        {
            // Matches the exact Filename within a single data group. SaveFileAsync passes the
            // processed name, so an upload reuses an existing record with the same processed name
            // in the same folder.
            var file = await _context.Files.FirstOrDefaultAsync(f => f.Filename == filename && f.DataGroupId == dataGroupId).ConfigureAwait(false);

            // Returns null explicitly when no row matches, so callers can test for a new file.
            return file != null ? _mapper.Map<DAL.Entities.File, Calvora.EvtaVel.Files.File>(file) : null;
        }

        public async Task<SaveResults<Calvora.EvtaVel.Files.File>> UploadFiles(IEnumerable<IFormFile> files, long dataGroupId)
        {
            // One repository instance is shared by every SaveFileAsync call of this upload,
            // including each zip entry.
            var repo = _repositoryProvider.GetRepository(typeof(Calvora.EvtaVel.Files.File));

            var results = new SaveResults<Calvora.EvtaVel.Files.File>();

            // Resolves the data group to its owning account group, then to the top-level account
            // group. The loaded top-level AccountGroup is passed to SaveFileAsync, which hands it
            // only to the video converter when it prepares versions.
            var accountGroupId = (await HierarchyUtils.GetAccountGroupIdForDataGroupAsync(_context, dataGroupId).ConfigureAwait(false))?.Identifier as long?;

            long? topLevelAccountGroupId = null;
            if (accountGroupId.HasValue)
            {
                var topLevelId = await HierarchyUtils.GetTopLevelAccountGroupAsync(_context, accountGroupId).ConfigureAwait(false);
                topLevelAccountGroupId = topLevelId;
            }

            AccountGroup topLevelAccountGroup = null;

            if (topLevelAccountGroupId.HasValue)
            {
                topLevelAccountGroup = await _hierarchyServices
                    .GetAccountGroupAsync(topLevelAccountGroupId.Value).ConfigureAwait(false);
            }

            // The index i identifies the uploaded form file in results. Every entry of one zip
            // archive is reported under that archive's index.
            for (var i = 0; i < files.Count(); i++)
            {
                var formFile = files.ElementAt(i);

                // Runs before the name check and records its own error for an unsupported
                // extension. The name check below does not depend on its result.
                var validFileType = ValidateAndGetFileType(formFile.FileName, results, i);

                // Names containing invalid characters are rejected with a formatted, localized
                // message, and the file is not read.
                if (!IoUtils.IsValidFileName(formFile.FileName))
                {
                    results?.AddError(string.Format(_resourceManager.GetString("_MessageError_InvalidFileName_FileNameContainsInvalidCharacters"), formFile.FileName), new Calvora.EvtaVel.Files.File { Filename = formFile.FileName }, i);
                }
                else if (validFileType != null)
                {
                    // Archives are unpacked here, and each entry is stored as a file of its own.
                    if (validFileType.FileType == FileType.Archive)
                    {
                        using (var inputStream = formFile.OpenReadStream())
                        {
                            // ZipFile.OpenRead needs a path. When the form stream is already a
                            // FileStream, its path is reused. Otherwise the content is first
                            // copied to a temporary file, which the finally block deletes.
                            var sourceFilePath = (inputStream as FileStream)?.Name;

                            var deleteTempFile = false;

                            if (sourceFilePath == null)
                            {
                                deleteTempFile = true;
                                // Rewinds the form stream so the temporary copy starts at the
                                // first byte.
                                inputStream.Seek(0, SeekOrigin.Begin);

                                sourceFilePath = Path.GetTempFileName();
                                using (var sourceFileStream = new FileStream(sourceFilePath, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.ReadWrite))
                                {
                                    await inputStream.CopyToAsync(sourceFileStream).ConfigureAwait(false);
                                }
                            }

                            // Close file stream to be able to delete the file in the end
                            inputStream.Dispose();

                            try
                            {
                                // Opened read-only. Entries are read one at a time through their
                                // own streams.
                                using (var zipFile = ZipFile.OpenRead(sourceFilePath))
                                {
                                    foreach (var file in zipFile.Entries)
                                    {
                                        // Zero-length entries, which include directory entries,
                                        // and any thumbs.db in any case are skipped.
                                        if (file.Length > 0 && !file.Name.Equals("thumbs.db", StringComparison.OrdinalIgnoreCase))
                                        {
                                            Stream tempFile = null;
                                            string tempFilename = null;
                                            try
                                            {
                                                using (var subFileStream = file.Open())
                                                {
                                                    // Entries smaller than 10_485_760 bytes are buffered
                                                    // in memory. Larger ones go to a temporary file so
                                                    // the whole entry is not held in memory.
                                                    if (file.Length < 10_485_760) // < 10MB
                                                    {
                                                        tempFile = new MemoryStream();
                                                    }
                                                    else
                                                    {
                                                        tempFilename = Path.GetTempFileName();
                                                        tempFile = File.Open(tempFilename, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
                                                    }

                                                    // Copies the decompressed entry into the buffer or
                                                    // the temporary file.
                                                    await subFileStream.CopyToAsync(tempFile).ConfigureAwait(false);

                                                    if (tempFilename != null)
                                                    {
                                                        // The temporary file is closed and reopened
                                                        // read-only with FileShare.ReadWrite. SaveFileAsync
                                                        // reuses a FileStream's path and opens that same
                                                        // path again while this handle is still open.
                                                        tempFile.Dispose();
                                                        tempFile = File.Open(tempFilename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                                                    }

                                                    // Rewinds to the start so SaveFileAsync reads the
                                                    // entry from its first byte.
                                                    tempFile.Position = 0;
                                                }

                                                // The entry's FullName keeps its folder part. An
                                                // entry docs/a.pdf is therefore stored in a docs
                                                // data group created or found under dataGroupId.
                                                await SaveFileAsync(file.FullName, tempFile, dataGroupId, null, repo, results, i, topLevelAccountGroup).ConfigureAwait(false);
                                            }
                                            finally
                                            {
                                                // Releases the buffer or handle and deletes a large
                                                // entry's temporary file, even when SaveFileAsync
                                                // throws.
                                                tempFile?.Dispose();

                                                if (File.Exists(tempFilename))
                                                {
                                                    File.Delete(tempFilename);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                // Only the temporary copy is deleted. A path borrowed from the
                                // form's own FileStream is left in place.
                                if (deleteTempFile && File.Exists(sourceFilePath))
                                {
                                    File.Delete(sourceFilePath);
                                }
                            }
                        }

                        // The archive itself is never stored, only its entries.
                        continue;
                    }

                    using (var inputStream = formFile.OpenReadStream())
                    {
                        // Plain uploads are saved under their form file name, so they land
                        // directly in dataGroupId.
                        await SaveFileAsync(formFile.FileName, inputStream, dataGroupId, null, repo, results, i, topLevelAccountGroup).ConfigureAwait(false);
                    }
                }
            }

            // Holds one File per stored upload or entry, plus the errors recorded per index.
            return results;
        }

        private FileExtension ValidateAndGetFileType(string filename, SaveResults<Calvora.EvtaVel.Files.File> results = null, int index = 0)
        {
            // Path.GetExtension keeps the dot and the original case. Photo.JPG gives .JPG, which
            // matches the .jpg row because the comparison ignores case. A name with no extension
            // gives an empty string and matches no row.
            var extension = Path.GetExtension(filename);
            var fileExtension = supportedFileExtensions.FirstOrDefault(f => f.Extension.Equals(extension, StringComparison.OrdinalIgnoreCase));

            if (fileExtension == null)
            {
                // The error is added only when a results collection was passed, yet null is
                // returned in every case.
                results?.AddError(string.Format(_resourceManager.GetString("_MessageError_UnsupportedFileFormat"), filename), new Calvora.EvtaVel.Files.File { Filename = filename }, index);
                return null;
            }

            return fileExtension;
        }

        /// <summary>
        /// Stores one file and returns the saved File, or null after recording the reason in
        /// results when one is given. The steps run in a fixed order: validate, resolve folders,
        /// secure a local copy, probe, build versions, upload content, persist, then start any
        /// background conversion. Each later step relies on fields set by the earlier ones.
        /// </summary>
        public async Task<Calvora.EvtaVel.Files.File> SaveFileAsync(string path, Stream stream, long dataGroupId, string sourceUrl = null, IRepository<IBaseEntity> repo = null, SaveResults<Calvora.EvtaVel.Files.File> results = null, int index = 0, AccountGroup accountGroup = null)
        {
            // Every path made through CreateTempFile is recorded here and deleted in the finally
            // block, whatever the outcome.
            var tempFiles = new List<string>();

            // Normalize unicode strings
            path = path.Normalize(NormalizationForm.FormC);

            // Local helper. It creates a tracked temporary file and opens it for writing while
            // still letting other readers open it.
            Stream OpenTempFile(out string tempFilename)
            {
                tempFilename = CreateTempFile();
                return File.Open(tempFilename, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
            }

            // Local helper. The empty file made by Path.GetTempFileName is recorded before its
            // path is returned, so even a file never written to is cleaned up.
            string CreateTempFile()
            {
                var filename = Path.GetTempFileName();
                tempFiles.Add(filename);
                return filename;
            }

            Stream uploadStream = null;

            try
            {
                // Callers outside UploadFiles may omit repo; a File repository is then fetched
                // here.
                if (repo == null)
                {
                    repo = _repositoryProvider.GetRepository(typeof(Calvora.EvtaVel.Files.File));
                }

                var file = default(Calvora.EvtaVel.Files.File);

                // Rechecked here because SaveFileAsync is also public and can be called without
                // UploadFiles.
                var validFileType = ValidateAndGetFileType(path, results, index);
                if (validFileType == null)
                {
                    return null;
                }

                // Resolve an optional media converter
                var videoConverter = serviceProvider.GetService(typeof(IVideoConverter)) as IVideoConverter;
                // Each of these services may be missing from the container; a null result disables
                // the related path below.
                var imageConverter = serviceProvider.GetService(typeof(IImageConverter)) as IImageConverter;
                var videoThumbnailProvider = serviceProvider.GetService(typeof(IVideoThumbnailProvider)) as IVideoThumbnailProvider;

                // A video type flagged MustBeConverted cannot be stored unless a video converter
                // exists, so it is rejected early with the unsupported-format message.
                if (validFileType.MustBeConverted && validFileType.FileType == FileType.Video && videoConverter == null)
                {
                    results?.AddError(string.Format(_resourceManager.GetString("_MessageError_UnsupportedFileFormat"), path), new Calvora.EvtaVel.Files.File { Filename = path, DataGroupId = dataGroupId }, index);
                    return null;
                }

                // Applies the same rule to images, checked against the image converter.
                if (validFileType.MustBeConverted && validFileType.FileType == FileType.Image && imageConverter == null)
                {
                    results?.AddError(string.Format(_resourceManager.GetString("_MessageError_UnsupportedFileFormat"), path), new Calvora.EvtaVel.Files.File { Filename = path, DataGroupId = dataGroupId }, index);
                    return null;
                }

                // extension keeps the uploaded case and names the original version, e.g.
                // original.MOV. filename is the processed display name used to find or create the
                // record.
                var extension = Path.GetExtension(path);
                var filename = GetFileProcessedFilename(Path.GetFileName(path));

                // Splits on both separators, so a/b\x.pdf gives a and b. A path with no folder
                // gives one empty part, which the loop skips.
                var directories = Path.GetDirectoryName(path).Split('/', '\\');

                // Walks the folder names from left to right, moving dataGroupId one level down
                // each time. For a/b/x.pdf it finds or creates a under the starting group, then b
                // under a, and the file goes into b.
                for (var i = 0; i < directories.Length; i++)
                {
                    var directoryName = directories[i];
                    if (!string.IsNullOrWhiteSpace(directoryName))
                    {
                        // Child groups are matched by exact, case-sensitive Name. A folder named
                        // Photos does not match an existing photos.
                        var directory = (await _hierarchyServices.GetDataGroupsInDataGroupAsync(dataGroupId, true).ConfigureAwait(false)).FirstOrDefault(d => d.Name == directoryName);
                        if (directory == null)
                        {
                            // Missing folders are created as OTHER-type data groups under the
                            // current group.
                            directory = new DataGroup
                            {
                                GroupType = DataGroupType.OTHER,
                                Name = directoryName,
                                ParentGroup = dataGroupId
                            };
                            var directorySaveResult = await _hierarchyServices.SaveDataGroupAsync(directory).ConfigureAwait(false);

                            if (directorySaveResult.Result == SaveResultTypes.Failed)
                            {
                                // A failed folder creation is thrown rather than recorded in
                                // results, so it ends the whole UploadFiles call.
                                throw new InvalidOperationException("Failed to create directory");
                            }
                        }
                        // After the save, directory.Id is taken as the id of the group to descend
                        // into.
                        dataGroupId = directory.Id;
                    }
                }

                // A FileStream's own path is reused as the local copy. Any other stream is copied
                // to a tracked temporary file, which needs a seekable stream.
                var localFilename = (stream as FileStream)?.Name;

                // Read before the stream may be disposed. It becomes the Bytes of the original
                // version and feeds the playlength estimate from bitrate.
                var fileLength = stream.Length;

                if (localFilename == null)
                {
                    stream.Seek(0, SeekOrigin.Begin);
                    using (var tempFile = OpenTempFile(out localFilename))
                    {
                        await stream.CopyToAsync(tempFile).ConfigureAwait(false);
                    }
                }

                // Close input file stream to free locks
                if (validFileType.ParseInformation)
                {
                    // From here on, probed types are read only through localFilename: by FFmpeg,
                    // by the image converter and by the upload of the original.
                    stream.Dispose();
                }
                else
                {
                    // Other types keep the stream open and rewound, because ungrouped files upload
                    // it directly after the record is persisted.
                    stream.Seek(0, SeekOrigin.Begin);
                }

                FileGroup fileGroup = null;
                FileGroupVersion inputVersion = null;

                // Only these four types get a file group. Spreadsheets, CSV, XML, JSON, archives
                // and firmware stay ungrouped, and fileGroup remains null for them.
                if (validFileType.FileType == FileType.Image || validFileType.FileType == FileType.Pdf || validFileType.FileType == FileType.Video
                    || validFileType.FileType == FileType.Audio)
                {
                    // Full media support: create file group for versions
                    fileGroup = new FileGroup
                    {
                        Guid = Guid.NewGuid(),
                        Status = FileStatus.Available
                    };

                    // Named original plus the uploaded extension, e.g. original.png.
                    // UpdateFileInfo may rename it to match the probed format, and that final name
                    // becomes the store key of the original.
                    inputVersion = new FileGroupVersion
                    {
                        IsOriginal = true,
                        Name = "original" + extension,
                        Bytes = fileLength,
                        MimeType = validFileType.MimeType,
                        FileType = validFileType.FileType
                    };

                    // Only PDF, FLAC and WAV start out lossless. For probed media, UpdateFileInfo
                    // may overwrite this from the codec.
                    inputVersion.IsLossless = validFileType.FileType == FileType.Pdf || validFileType.MimeType == "audio/flac"
                        || validFileType.MimeType == "audio/wav";

                    fileGroup.Versions.Add(inputVersion);
                }

                // Create or reuse file entity
                file = await _GetFileByFilename(filename, dataGroupId).ConfigureAwait(false);
                // Creates a record only when none with the processed name exists in the target
                // folder. Otherwise the existing record is overwritten by this upload.
                if (file == null)
                {
                    file = new Calvora.EvtaVel.Files.File
                    {
                        Filename = filename,
                        DataGroupId = dataGroupId,
                        FileType = validFileType.FileType,
                    };
                }

                // Clearing FileGroupId detaches a reused record from any earlier group. It then
                // points to the new group, or to none for ungrouped types.
                file.FileGroupId = 0;

                file.FileGroup = fileGroup;

                // Overwritten even with null, so a re-upload without a source URL clears the old
                // one.
                file.SourceUrl = sourceUrl;

                var requiresConversion = false;

                if (validFileType.ParseInformation)
                {
                    if (validFileType.FileType == FileType.Video && videoConverter != null)
                    {
                        // Marks the group Converting before probing, when a converter will take
                        // over.
                        file.FileGroup.Status = FileStatus.Converting;
                    }

                    // Probe results overwrite the type, resolution, timing and audio fields on
                    // file and on the original version. requiresConversion, set next, is true when
                    // UpdateFileInfo does not recognize a directly usable format, and is always
                    // true for images.
                    var mediaInfo = await FFmpegWrapper.GetInfo(localFilename).ConfigureAwait(false);

                    // Update information about entity based on file attributes
                    requiresConversion = !UpdateFileInfo(file, mediaInfo, fileLength, fileGroup?.Versions.FirstOrDefault())
                        || validFileType.FileType == FileType.Image;

                    // Enforce max length limitation
                    if (file.Playlength > 1800)
                    {
                        // Playlength is in seconds, as its use in TimeSpan.FromSeconds shows.
                        // Anything longer than 1800 s, i.e. 30 minutes, is rejected before any
                        // upload.
                        results?.AddError(string.Format(_resourceManager.GetString("_MessageError_FileTooLong"), path), new Calvora.EvtaVel.Files.File { Filename = path, DataGroupId = dataGroupId }, index);
                        return null;
                    }

                    if (mediaInfo.format.format_name == "gif" && (file.ResolutionWidth > 1920 || file.ResolutionHeight > 1920))
                    {
                        // GIFs wider or taller than 1920 pixels are refused. A 2000×100 GIF fails
                        // on its width alone.
                        results?.AddError(string.Format(_resourceManager.GetString("_MessageError_LargeGifFilesAreNotSupported"), path), new Calvora.EvtaVel.Files.File { Filename = path, DataGroupId = dataGroupId }, index);
                        return null;
                    }

                    if (validFileType.FileType == FileType.Video && videoConverter != null)
                    {
                        // Reads .Value of width, height and playlength, so it depends on the probe
                        // having set them. The group, the probed properties and the top-level
                        // account group go to the converter before the original is uploaded.
                        videoConverter.PrepareVersions(fileGroup, new Size(file.ResolutionWidth.Value, file.ResolutionHeight.Value),
                            file.Framerate.GetValueOrDefault(), file.BitDepth.GetValueOrDefault(), TimeSpan.FromSeconds(file.Playlength.Value),
                            file.AudioChannels.GetValueOrDefault(), file.AudioSampleRate.GetValueOrDefault(), accountGroup);

                        // Every video with a converter is treated as needing conversion, even one
                        // UpdateFileInfo found usable.
                        requiresConversion = true;
                    }

                    try
                    {
                        // Runs after probing, when FileType and folder are final, and before
                        // anything is uploaded or persisted. An authorization failure becomes a
                        // per-file error instead of an exception.
                        await CheckAccessToEntityAsync(file, Operations.CreateOrUpdate).ConfigureAwait(false);
                    }
                    catch (AuthorizationException ex)
                    {
                        results?.AddError(ex.Message, file, index);
                        return null;
                    }
                }

                // Maps a temporary file path to the version metadata produced into it. Only
                // entries whose path still exists are uploaded and added to the group.
                var versions = new Dictionary<string, FileGroupVersion>();

                // Reached when a video is not directly usable and no converter is registered. The
                // probe may also have retyped a file as Video.
                if (requiresConversion && validFileType.FileType == FileType.Video && videoConverter == null)
                {
                    results?.AddError(string.Format(_resourceManager.GetString("_MessageError_UnsupportedFileFormat"), path), new Calvora.EvtaVel.Files.File { Filename = path, DataGroupId = dataGroupId }, index);
                    return null;
                }

                // SVG files are never converted. They are kept lossless, with alpha, and their
                // pixel size is read from the XML instead of FFmpeg.
                if (validFileType.Extension == ".svg")
                {
                    requiresConversion = false;

                    inputVersion.IsLossless = true;
                    inputVersion.HasAlpha = true;
                    inputVersion.PixelFormat = "rgb";

                    // The document is loaded from the local copy, sanitized by SvgUtils and
                    // written back to the same path, so the original uploaded later is the
                    // sanitized file.
                    var doc = new XmlDocument();
                    try
                    {
                        doc.Load(localFilename);
                        SvgUtils.SanitizeSvg(doc);
                        try
                        {
                            // AllowDecimalPoint with the invariant culture accepts 800 or 100.6,
                            // the latter rounded to 101. It rejects 800px, 50%, signs and
                            // surrounding spaces, which leaves the width unset.
                            if (double.TryParse(doc.DocumentElement.GetAttribute("width"), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var docWidth))
                            {
                                file.ResolutionWidth = (int)Math.Round(docWidth);
                            }

                            if (double.TryParse(doc.DocumentElement.GetAttribute("height"), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var docHeight))
                            {
                                file.ResolutionHeight = (int)Math.Round(docHeight);
                            }

                            // The viewBox is used only when no width was parsed. viewBox="0 0 300
                            // 150" gives 300 by 150. Anything other than exactly four
                            // space-separated parts, such as comma-separated values, is ignored.
                            if (!file.ResolutionWidth.HasValue)
                            {
                                var viewBox = doc.DocumentElement.GetAttribute("viewBox").Split(' ');

                                if (viewBox.Length == 4)
                                {
                                    if (double.TryParse(viewBox[2], NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var viewBoxWidth))
                                    {
                                        file.ResolutionWidth = (int)Math.Round(viewBoxWidth);
                                    }

                                    if (double.TryParse(viewBox[3], NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var viewBoxHeight))
                                    {
                                        file.ResolutionHeight = (int)Math.Round(viewBoxHeight);
                                    }
                                }
                            }

                            // Copied even when null, so an SVG without usable size attributes or
                            // viewBox gets a version with no dimensions.
                            inputVersion.Width = file.ResolutionWidth;
                            inputVersion.Height = file.ResolutionHeight;
                        }
                        catch (Exception) { }
                        // Saved even when reading the size failed, because that inner catch
                        // swallows the error.
                        doc.Save(localFilename);
                    }
                    catch (Exception)
                    {
                        // Failures in load, sanitize or save mark the file ConversionFailed and
                        // return null. Nothing has been uploaded or persisted at this point.
                        file.Status = FileStatus.ConversionFailed;
                        results?.AddError(string.Format("Failed to read file"), file, index);
                        return null;
                    }
                }

                if (validFileType.FileType == FileType.Image)
                {
                    // Prepare file group versions
                    var versionsToConvert = ImageConverterUtils.PrepareVersions(fileGroup, inputVersion);

                    // With a queue-capable converter, only versions whose name starts with
                    // thumbnail stay in the synchronous list. The group is marked Converting and
                    // is later passed to QueueConversionOfFileGroupAsync.
                    if (versionsToConvert.Any(v => v.Name.StartsWith("thumbnail")) && imageConverter is IImageConverterWithQueue)
                    {
                        // Thumbnails will be converted in the background, remove it from the synchronous conversion
                        versionsToConvert.RemoveAll(v => !v.Name.StartsWith("thumbnail"));

                        fileGroup.Status = FileStatus.Converting;
                    }

                    // For each version it produces, the converter asks the callback for a target
                    // path. The callback creates a tracked temporary file and records its path and
                    // version in versions. The return value lists the versions actually converted.
                    var versionsConverted = await LibVipsImageConverter.ConvertVersions(localFilename,
                        fileGroup.Versions.First(), versionsToConvert, (v) =>
                        {
                            var versionFilename = CreateTempFile();
                            versions.Add(versionFilename, v);
                            return versionFilename;
                        }, _logger).ConfigureAwait(false);

                    // Remove entries not used
                    foreach (var entry in versions.ToList())
                    {
                        // Drops entries whose version was handed out a path but not produced, so
                        // no empty temporary file is uploaded.
                        if (!versionsConverted.Contains(entry.Value))
                        {
                            versions.Remove(entry.Key);
                        }
                    }

                    // Evaluate gain of lossless versions and discard it if worth
                    foreach (var entry in versions.ToList())
                    {
                        // Pairs each version whose name contains _lossless with its _lossy
                        // counterpart of the same name, e.g. a _lossless .webp with its _lossy
                        // .webp.
                        if (entry.Value.Name.Contains("_lossless"))
                        {
                            var lossyVersion = versions.Values.FirstOrDefault(v => v.Name == entry.Value.Name.Replace("_lossless", "_lossy"));
                            if (lossyVersion != null)
                            {
                                var losslessSize = entry.Value.Bytes;
                                // Integer arithmetic: a 1000-byte lossy version gives 1000 +
                                // 10*150 = 2500. A lossless twin of 2500 bytes or more is dropped,
                                // and 2400 bytes is kept. With 199 bytes, 199/100 truncates to 1,
                                // giving a threshold of 349.
                                var lossySize = lossyVersion.Bytes + lossyVersion.Bytes / 100 * 150;

                                if (losslessSize >= lossySize)
                                {
                                    versions.Remove(entry.Key);
                                }
                            }
                        }
                    }
                }

                // Holds the store file of the original, if one was uploaded, or later the content
                // of an ungrouped file.
                var s3file = default(Calvora.ServerFileStore.IFileStoreFile);
                if (fileGroup != null)
                {
                    using (var fileStream = File.OpenRead(localFilename))
                    {
                        // The key is filegroups/ plus the lower-cased group Guid plus the original
                        // version's name, which UpdateFileInfo may have renamed to the probed
                        // format.
                        s3file = await _SaveFileContentAsync($"filegroups/{fileGroup.Guid.ToString().ToLower()}/{fileGroup.Versions.First(v => v.IsOriginal).Name}", fileStream).ConfigureAwait(false);
                        // Records the storage instance that accepted the original. Every later
                        // version upload and every read of this group targets that instance.
                        fileGroup.StorageInstanceId = s3file.StorageInstanceId;
                    }
                }

                // Runs for images only, and only when both an image converter and a thumbnail
                // provider are registered.
                if (validFileType.FileType == FileType.Image && imageConverter != null && videoThumbnailProvider != null)
                {
                    // Create thumbnail
                    try
                    {
                        using (var thumbnailStream = await videoThumbnailProvider.GetThumbnailAsync(localFilename, TimeSpan.Zero).ConfigureAwait(false))
                        {
                            var tempFilename = CreateTempFile();
                            using (var fileStream = File.OpenWrite(tempFilename))
                            {
                                // Converts the frame taken at offset zero into webp within 320 by
                                // 320. The returned tuple gives the actual width and height.
                                var resolution = await imageConverter.ConvertFileAsync(thumbnailStream, fileStream, "webp", 320, 320, 80).ConfigureAwait(false);

                                // Added after the lossless pruning, so this thumbnail_lossy.webp
                                // is never compared with a lossless twin.
                                versions.Add(tempFilename, new FileGroupVersion
                                {
                                    Bytes = fileStream.Length,
                                    FileType = FileType.Image,
                                    Width = resolution.Item1,
                                    Height = resolution.Item2,
                                    IsLossless = false,
                                    IsOriginal = false,
                                    PixelFormat = "rgb24",
                                    Name = "thumbnail_lossy.webp",
                                    MimeType = "image/webp",
                                });
                            }
                        }
                    }
                    catch (Exception) {
                        // Failed to create thumbnail
                    }
                }

                // versions is filled only in image branches, where fileGroup and s3file are both
                // set. That is why they are used here without null checks.
                if (versions.Any())
                {
                    foreach (var entry in versions)
                    {
                        // Only version files still on disk are attached to the group and uploaded.
                        if (File.Exists(entry.Key))
                        {
                            fileGroup.Versions.Add(entry.Value);
                            using (var fileStream = File.OpenRead(entry.Key))
                            {
                                // Pinned to the instance that stored the original, so all versions
                                // of one group sit in the same container instance.
                                await _SaveFileContentAsync($"filegroups/{fileGroup.Guid.ToString().ToLower()}/{entry.Value.Name}", fileStream, s3file.StorageInstanceId).ConfigureAwait(false);
                            }
                        }
                    }
                }

                // Persisted only after every grouped upload has finished, so a group row is
                // written only when its content is in the store.
                var saveResult = await repo.PersistAsync(file).ConfigureAwait(false);

                if (saveResult.Result == SaveResultTypes.Failed)
                {
                    results?.AddError(string.Format(_resourceManager.GetString("_MessageError_FileSaveFailed"), filename), file, index);
                    return null;
                }

                // Ungrouped types are uploaded only after their row exists. The entity is reloaded
                // with tracking so StorageInstanceId can be written straight through the context.
                if (fileGroup == null)
                {
                    var entity = await _context.Files.AsTracking().FirstAsync(f => f.Id == file.Id).ConfigureAwait(false);

                    try
                    {
                        // The content comes from the caller's stream, rewound earlier. Its store
                        // name is derived from the persisted file entity.
                        s3file = await _SaveFileContentAsync(file, uploadStream ?? stream).ConfigureAwait(false);
                        entity.StorageInstanceId = s3file.StorageInstanceId;
                        await _context.SaveChangesAsync().ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        _logger?.LogError(ex, "Failed to upload file");
                        // If the upload fails, the row just saved is removed again, so no File
                        // record is left without stored content.
                        _context.Remove(entity);
                        await _context.SaveChangesAsync().ConfigureAwait(false);
                        results?.AddError(string.Format(_resourceManager.GetString("_MessageError_FileSaveFailed"), filename), file, index);
                        return null;
                    }
                }
                else
                {
                    // The converter receives the escaped absolute URI of the stored original
                    // rather than a local path. The local temporary copies are deleted when this
                    // method returns.
                    if (requiresConversion && file.FileType == FileType.Video && videoConverter != null)
                    {
                        try
                        {
                            await videoConverter.StartConversionAsync(s3file.Container.GetUriForFile(s3file.FileName)
                                .GetComponents(UriComponents.AbsoluteUri, UriFormat.UriEscaped), fileGroup).ConfigureAwait(false);
                        }
                        catch (Exception ex)
                        {
                            // By now the record and the uploaded content already exist. The error
                            // is reported through results and null is returned.
                            file.Status = FileStatus.ConversionFailed;
                            results?.AddError("Failed to convert file", file, index);
                            return null;
                        }
                    }
                    else if (requiresConversion && file.FileType == FileType.Image && imageConverter != null && imageConverter is IImageConverterWithQueue)
                    {
                        try
                        {
                            await (imageConverter as IImageConverterWithQueue).QueueConversionOfFileGroupAsync(fileGroup).ConfigureAwait(false);
                        }
                        catch (Exception ex)
                        {
                            file.Status = FileStatus.ConversionFailed;
                            results?.AddError("Failed to convert file", file, index);
                            return null;
                        }
                    }
                }

                // Success is the only path that adds the file to results.Results.
                results?.Results.Add(file);
                return file;
            }
            finally
            {
                // Runs on success, early return and exception alike.
                uploadStream?.Dispose();
                // Deletes every tracked temporary file. A path borrowed from a caller's FileStream
                // was never added to tempFiles, so it is left in place.
                foreach (var tempFile in tempFiles)
                {
                    try
                    {
                        File.Delete(tempFile);
                    }
                    catch (Exception ex)
                    {
                        // Ignore exceptions while deleting the temporary files
                    }
                }
            }
        }

        public async Task<bool> FileExistsInFolderAsync(long dataGroupId, string path)
        {
            // The path is split exactly as SaveFileAsync splits it, so a query uses the same
            // folder mapping.
            var filename = Path.GetFileName(path);
            var directories = Path.GetDirectoryName(path).Split('/', '\\');

            // Resolves folders the way SaveFileAsync does, but never creates them. Any missing
            // folder means the file cannot exist, and the method returns false.
            for (var i = 0; i < directories.Length; i++)
            {
                var directoryName = directories[i];
                if (!string.IsNullOrWhiteSpace(directoryName))
                {
                    var directory = (await _hierarchyServices.GetDataGroupsInDataGroupAsync(dataGroupId, true).ConfigureAwait(false)).FirstOrDefault(d => d.Name == directoryName);
                    if (directory == null)
                    {
                        return false;
                    }

                    dataGroupId = directory.Id;
                }
            }

            // The final folder's access is checked inside GetFilesInGroup, which throws instead of
            // returning false when it is denied.
            var files = await GetFilesInGroup(dataGroupId, false, true).ConfigureAwait(false);

            // Compared under the same processed name that SaveFileAsync stores. A query for
            // clip.mp4 matches a stored record named clip.
            filename = GetFileProcessedFilename(filename);

            return files.Any(f => f.Filename == filename);
        }

        private string GetFileProcessedFilename(string fileName)
        {
            // The extension is taken from the raw name before MakeValidFileName runs, and then
            // appended back to the sanitized base name.
            var extension = Path.GetExtension(fileName);
            fileName = IoUtils.MakeValidFileName(fileName);

            var fileExtension = SupportedFileExtensions.FirstOrDefault(f => f.Extension.Equals(extension, StringComparison.OrdinalIgnoreCase));

            // Don't use original extension on video or audio files
            if (fileExtension?.FileType == FileType.Video || fileExtension?.FileType == FileType.Audio)
            {
                // Video and audio names lose their extension. movie.mov becomes movie, so a later
                // movie.mp4 in the same folder reuses that record. Other types keep theirs, so
                // report.CSV stays report.CSV.
                extension = "";
            }

            fileName = Path.GetFileNameWithoutExtension(fileName) + extension;

            return fileName;
        }

        /// <summary>
        /// Update file information with information from media info.
        /// </summary>
        private bool UpdateFileInfo(Calvora.EvtaVel.Files.File file, FFprobeInfo mediaInfo, long fileLength,
            FileGroupVersion fileVersion = null)
        {
            // The constant vpad_duration is used only as the replacement frame-rate value of 30
            // below.
            const int vpad_duration = 30;
            // Frame rates below this value are rounded to whole numbers.
            const int min_framerate = 12;

            // Returned to the caller. It is true only for the directly usable format and codec
            // combinations below. SaveFileAsync treats false as needing conversion, and
            // SaveFileWithContentAsync rejects the file.
            var convertFile = false;

            // png_pipe becomes png. A format_name such as mov,mp4,m4a,3gp,3g2,mj2 splits into
            // parts that include mp4, so MOV containers take the mp4 branch as well.
            var formats = mediaInfo.format.format_name.ToLower().Replace("_pipe", "").Split(",");

            // Within the mp4 family, only H.264 video counts as usable; other codecs leave the
            // type unchanged and the result false.
            if (formats.Contains("mp4"))
            {
                if (mediaInfo.FirstVideoStream?.codec_name.ToLower() == "h264")
                {
                    convertFile = true;
                    file.FileType = FileType.Video;
                }
            }
            else if (formats.Contains("webm"))
            {
                // The null-conditional makes each codec null when the stream is absent. An
                // audio-only WebM has a null video codec.
                var codecVideo = mediaInfo.FirstVideoStream?.codec_name.ToLower();
                var codecAudio = mediaInfo.FirstAudioStream?.codec_name.ToLower();

                if (codecVideo == "vp9" || codecVideo == "vp8")
                {
                    convertFile = true;
                    file.FileType = FileType.Video;
                }
                else if (codecVideo == null
                         && (codecAudio == "opus" || codecAudio == "vorbis"))
                {
                    // WebM with no video stream and Opus or Vorbis audio is retyped as Audio and
                    // counts as usable.
                    convertFile = true;
                    file.FileType = FileType.Audio;
                }
            }
            else if (formats.Contains("jpeg") || formats.Contains("png") || formats.Contains("gif") || formats.Contains("webp") || (formats.Contains("image2") && mediaInfo.FirstVideoStream?.codec_name == "mjpeg"))
            {
                // JPEG, PNG, GIF and WebP containers, or an image2 sequence of mjpeg frames, count
                // as usable images.
                convertFile = true;
                file.FileType = FileType.Image;
            }
            else if (formats.Contains("tiff") || formats.Contains("bmp"))
            {
                // TIFF and BMP are typed as images but leave the result false, so the caller
                // treats them as needing conversion.
                file.FileType = FileType.Image;
            }

            // A video stream is ignored when the file is typed as audio, whether by its extension
            // or by the WebM rule above.
            if (mediaInfo.FirstVideoStream != null && file.FileType != FileType.Audio)
            {
                // The > 0 checks keep any earlier values when ffprobe reports 0.
                if (mediaInfo.FirstVideoStream.width > 0)
                {
                    file.ResolutionWidth = mediaInfo.FirstVideoStream.width;
                }

                if (mediaInfo.FirstVideoStream.height > 0)
                {
                    file.ResolutionHeight = mediaInfo.FirstVideoStream.height;
                }

                try
                {
                    // The first p followed by up to two digits gives the bit depth. yuv420p10le
                    // yields 10, gbrp12le yields 12, and yuv420p, pal8 or rgb24 yield no digits,
                    // so 8 is used.
                    var pattern = System.Text.RegularExpressions.Regex.Match(mediaInfo.FirstVideoStream.pix_fmt.ToLower(), @"p(\d{0,2})");
                    file.BitDepth = byte.Parse(string.IsNullOrEmpty(pattern.Groups[1].Value) ? "8" : pattern.Groups[1].Value);
                }
                catch (Exception)
                {
                    // Just ignore, use default value
                }

                // Frame rate is read for video, and for images only when the container is an
                // animated gif or apng.
                if (file.FileType != FileType.Image || formats.Contains("gif") || formats.Contains("apng"))
                {
                    try
                    {
                        // Can only be x/y or z
                        var framerate = mediaInfo.FirstVideoStream.r_frame_rate;

                        if (framerate.Contains('/'))
                        {
                            // 30000/1001 gives about 29.97. A malformed part throws, and the catch
                            // leaves Framerate unchanged.
                            var fr = framerate.Split("/").Select(f => decimal.Parse(f)).ToList();

                            // Fix a bug in FFmpeg that keeps the wrong framerate when converting mp4 to jpg image sequence
                            if (fr[0] == 1000 && fr[1] == 33 && mediaInfo.FirstVideoStream.time_base == "1/30000")
                            {
                                // Only for an r_frame_rate of exactly 1000/33 with a time_base of
                                // 1/30000 is the rate set to vpad_duration, 30, instead of 1000/33
                                // ≈ 30.3.
                                file.Framerate = vpad_duration;
                            }
                            else
                            {
                                // A zero denominator throws DivideByZeroException, which the catch
                                // below absorbs.
                                file.Framerate = fr[0] / fr[1];
                            }
                        }
                        else if (decimal.TryParse(mediaInfo.FirstVideoStream.r_frame_rate, out var frameratenew))
                        {
                            // A plain value such as 25 is parsed directly, in the current culture.
                            file.Framerate = frameratenew;
                        }

                        if (file.Framerate < min_framerate)
                        {
                            // 25/3 ≈ 8.33 becomes 8. Math.Round on a decimal rounds halves to
                            // even, so 10.5 gives 10. A null Framerate fails the comparison and is
                            // left alone.
                            file.Framerate = Math.Round(file.Framerate.Value);
                        }
                    }
                    catch (Exception)
                    {
                        // Just ignore, framerate is optional
                    }
                }
            }

            if (mediaInfo.FirstAudioStream != null)
            {
                // The channel count is stored in a byte field.
                file.AudioChannels = (byte)mediaInfo.FirstAudioStream.channels;

                // An unparsable sample rate keeps the previous AudioSampleRate.
                if (int.TryParse(mediaInfo.FirstAudioStream.sample_rate, out var rate))
                {
                    file.AudioSampleRate = rate;
                }
            }

            // The duration is parsed with the invariant culture, so 12.500 means twelve and a half
            // seconds whatever the server culture.
            if (!string.IsNullOrEmpty(mediaInfo.format?.duration) && double.TryParse(mediaInfo.format.duration,
                NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var playlength))
            {
                file.Playlength = playlength;
            }
            else if (file.FileType == FileType.Video || file.FileType == FileType.Audio)
            {
                // Estimate playlength from the bitrate
                if (!string.IsNullOrEmpty(mediaInfo.format?.bit_rate) && double.TryParse(mediaInfo.format.bit_rate,
                    NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var bitrate))
                {
                    // The estimate is size in bits divided by the overall bitrate. 1,000,000 bytes
                    // at 800,000 bit/s gives 8,000,000 / 800,000 = 10 s. Images without a duration
                    // keep Playlength unset.
                    file.Playlength = fileLength * 8 / bitrate;
                }
            }

            // Only SaveFileAsync passes a version. SaveFileWithContentAsync updates the File
            // alone.
            if (fileVersion != null)
            {
                fileVersion.FileType = file.FileType;

                if (mediaInfo.FirstVideoStream != null && file.FileType != FileType.Audio)
                {
                    fileVersion.Width = file.ResolutionWidth;
                    fileVersion.Height = file.ResolutionHeight;
                    fileVersion.Framerate = file.Framerate;
                    // Stored in lower case. For images, ImageConverterUtils and the converter read
                    // this original version.
                    fileVersion.PixelFormat = mediaInfo.FirstVideoStream.pix_fmt.ToLower();

                    if (mediaInfo.FirstVideoStream.bit_rate != null)
                    {
                        // Taken from the stream's own bit_rate. It is set only when ffprobe
                        // reports one.
                        fileVersion.VideoBitrate = int.Parse(mediaInfo.FirstVideoStream.bit_rate);
                    }

                    fileVersion.CodecsInfo = mediaInfo.FirstVideoStream.GetCodecsInfo();

                    // && binds tighter than ||, so lossless means PNG or APNG codec, WebP only
                    // with argb pixels, or any BMP container.
                    fileVersion.IsLossless = mediaInfo.FirstVideoStream.codec_name == "png" || mediaInfo.FirstVideoStream.codec_name == "apng" || mediaInfo.FirstVideoStream.codec_name == "webp" && mediaInfo.FirstVideoStream.pix_fmt == "argb"
                        || formats.Contains("bmp");

                    if (file.FileType == FileType.Image)
                    {
                        if (formats.Contains("jpeg"))
                        {
                            fileVersion.MimeType = "image/jpeg";
                            // The version is renamed to the probed container's extension. An
                            // original.png that probes as JPEG becomes original.jpg with
                            // image/jpeg. JPEG is tested before APNG and PNG, so the first
                            // matching branch wins.
                            fileVersion.Name = Path.GetFileNameWithoutExtension(fileVersion.Name) + ".jpg";
                        }
                        else if (mediaInfo.FirstVideoStream.codec_name == "apng")
                        {
                            fileVersion.MimeType = "image/apng";
                            fileVersion.Name = Path.GetFileNameWithoutExtension(fileVersion.Name) + ".png";
                        }
                        else if (formats.Contains("png"))
                        {
                            fileVersion.MimeType = "image/png";
                            fileVersion.Name = Path.GetFileNameWithoutExtension(fileVersion.Name) + ".png";
                        }
                        else if (formats.Contains("gif"))
                        {
                            fileVersion.MimeType = "image/gif";
                            fileVersion.Name = Path.GetFileNameWithoutExtension(fileVersion.Name) + ".gif";
                        }
                        else if (formats.Contains("webp"))
                        {
                            fileVersion.MimeType = "image/webp";
                            fileVersion.Name = Path.GetFileNameWithoutExtension(fileVersion.Name) + ".webp";
                        }
                        else if (formats.Contains("jxl"))
                        {
                            fileVersion.MimeType = "image/jxl";
                            fileVersion.Name = Path.GetFileNameWithoutExtension(fileVersion.Name) + ".jxl";
                        }
                    }
                }

                if (mediaInfo.FirstAudioStream != null)
                {
                    fileVersion.AudioChannels = file.AudioChannels;
                    fileVersion.AudioSamplerate = file.AudioSampleRate;

                    if (mediaInfo.FirstAudioStream.bit_rate != null)
                    {
                        // Rounded to the nearest multiple of 32000. 129000 gives 4.03 → 4 →
                        // 128000. Decimal rounding sends halves to even, so 48000 gives 1.5 → 2 →
                        // 64000 and 80000 gives 2.5 → 2 → 64000.
                        fileVersion.AudioBitrate = (int)Math.Round(decimal.Parse(mediaInfo.FirstAudioStream.bit_rate) / 32000) * 32000;
                    }
                }
            }

            return convertFile;
        }

        /// <summary>
        /// Persists metadata only; no content is uploaded. With validateAccess, the file needs
        /// create-or-update rights and every entity in resourcesToDelete needs delete rights, and
        /// all are checked before anything is written.
        /// </summary>
        public async Task<SaveResult> SaveFileAsync(Calvora.EvtaVel.Files.File file, IEnumerable<IBaseEntity> resourcesToDelete = null, bool validateAccess = true)
        {
            if (validateAccess)
            {
                await CheckAccessToEntityAsync(file, Operations.CreateOrUpdate).ConfigureAwait(false);
                await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);
            }

            return await _repositoryProvider.GetRepository(typeof(Calvora.EvtaVel.Files.File)).PersistAsync(file, resourcesToDelete).ConfigureAwait(false);
        }

        /// <summary>
        /// Same pattern as the File overload, applied through the FileGroup repository.
        /// </summary>
        public async Task<SaveResult> SaveFileGroupAsync(FileGroup fileGroup, IEnumerable<IBaseEntity> resourcesToDelete = null, bool validateAccess = true)
        {
            if (validateAccess)
            {
                await CheckAccessToEntityAsync(fileGroup, Operations.CreateOrUpdate).ConfigureAwait(false);
                await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);
            }

            return await _repositoryProvider.GetRepository(typeof(FileGroup)).PersistAsync(fileGroup, resourcesToDelete).ConfigureAwait(false);
        }

        public Task<List<DataGroup>> GetDataGroupsByAccountGroup(long accountGroupId)
        {
            // Only OTHER-type data groups are returned, the type SaveFileAsync uses when it
            // creates folders.
            return _hierarchyServices.GetDataGroupsByAccountGroup(accountGroupId, DataGroupType.OTHER);
        }

        public async Task<StreamWithType> GetFileContent(long fileId, bool preferOriginal = false)
        {
            // Read rights on a stub holding only the id are required before the content is opened.
            var authorizationResult = await _authorizationService.AuthorizeAsync(Identity.User, new Calvora.EvtaVel.Files.File
            {
                Id = fileId
            }, GetJalbeNorAuthorizationRequirement(Operations.Read)).ConfigureAwait(false);

            if (!authorizationResult.Succeeded)
            {
                throw new AuthorizationException(nameof(Calvora.EvtaVel.Files.File), fileId.ToString(), Operations.Read);
            }

            return await _GetFileContent(fileId, preferOriginal).ConfigureAwait(false);
        }

        public async Task<StreamWithType> GetFileGroupVersionContent(long fileGroupId, string name, long fileId = 0)
        {
            // Two checks, as in GetFileGroup: a read of the file within the group when fileId is
            // above 0, and otherwise, or after a refusal, a read of the group itself.
            var authorizationResult = false;
            if (fileId > 0)
            {
                authorizationResult = (await _authorizationService.AuthorizeAsync(Identity.User, new Calvora.EvtaVel.Files.File
                {
                    Id = fileId,
                    FileGroupId = fileGroupId
                }, GetJalbeNorAuthorizationRequirement(Operations.Read)).ConfigureAwait(false)).Succeeded;
            }

            if (!authorizationResult)
            {
                authorizationResult = (await _authorizationService.AuthorizeAsync(Identity.User, new FileGroup
                {
                    Id = fileGroupId
                }, GetJalbeNorAuthorizationRequirement(Operations.Read)).ConfigureAwait(false)).Succeeded;
            }

            if (!authorizationResult)
            {
                throw new AuthorizationException(nameof(FileGroup), fileGroupId.ToString(), Operations.Read);
            }

            return await _GetFileGroupVersionContent(fileGroupId, name).ConfigureAwait(false);
        }

        public async Task<DataGroup> GetDataGroup(long groupId)
        {
            var dataGroup = await _hierarchyServices.GetDataGroupById(groupId).ConfigureAwait(false);
            // Groups of any other type return null, so only file folders are exposed here.
            if (dataGroup.GroupType == DataGroupType.OTHER)
            {
                return dataGroup;
            }
            return null;
        }

        internal async Task<StreamWithType> _GetFileContent(long fileId, bool preferOriginal = false)
        {
            // The reference is resolved with the group loaded. preferOriginal chooses between the
            // original and the top-priority version.
            var fileReference = await _GetFileReferenceAsync(fileId, preferOriginal).ConfigureAwait(false);

            if (fileReference != null)
            {
                // The extension comes from the store file name, e.g. original.mp4, so
                // FileExtension reflects the stored version rather than the display name.
                var extension = Path.GetExtension(fileReference.FileName);

                return new StreamWithType
                {
                    Stream = await fileReference.GetStreamAsync().ConfigureAwait(false),
                    ContentType = fileReference.ContentType,
                    Filename = fileReference.FileName,
                    FileExtension = supportedFileExtensions.FirstOrDefault(e => e.Extension.Equals(extension, StringComparison.OrdinalIgnoreCase)),
                };
            }

            // An unknown file id yields null rather than an exception.
            return null;
        }

        internal async Task<StreamWithType> _GetFileGroupVersionContent(long fileGroupId, string name)
        {
            var fileReference = await _GetFileGroupVersionReferenceAsync(fileGroupId, name).ConfigureAwait(false);

            if (fileReference != null)
            {
                // Only the stream and the content type are filled in. Filename and FileExtension
                // stay unset for version content.
                return new StreamWithType
                {
                    Stream = await fileReference.GetStreamAsync().ConfigureAwait(false),
                    ContentType = fileReference.ContentType
                };
            }

            return null;
        }

        public async Task<IFileStoreFile> GetFileReferenceAsync(Calvora.EvtaVel.Files.File file)
        {
            // Only file.Id is checked. The FileGroup and names carried by the passed object then
            // decide which stored object is returned.
            var authorizationResult = await _authorizationService.AuthorizeAsync(Identity.User, new Calvora.EvtaVel.Files.File
            {
                Id = file.Id
            }, GetJalbeNorAuthorizationRequirement(Operations.Read)).ConfigureAwait(false);

            if (!authorizationResult.Succeeded)
            {
                throw new AuthorizationException(nameof(Calvora.EvtaVel.Files.File), file.Id.ToString(), Operations.Read);
            }

            return await _GetFileReferenceAsync(file).ConfigureAwait(false);
        }

        public async Task<IFileStoreFile> GetFileGroupVersionReferenceAsync(FileGroup fileGroup, string name)
        {
            // Checks read rights on the group by its Id only.
            var authorizationResult = await _authorizationService.AuthorizeAsync(Identity.User, new FileGroup
            {
                Id = fileGroup.Id
            }, GetJalbeNorAuthorizationRequirement(Operations.Read)).ConfigureAwait(false);

            if (!authorizationResult.Succeeded)
            {
                throw new AuthorizationException(nameof(FileGroup), fileGroup.Id.ToString(), Operations.Read);
            }

            // Goes back to the database by Id and version name, rather than using the passed
            // group's version list.
            return await _GetFileGroupVersionReferenceAsync(fileGroup.Id, name).ConfigureAwait(false);
        }

        /// <summary>
        /// No authorization and no database lookup. The key is built from the Guid and the version
        /// name alone.
        /// </summary>
        public async Task<IFileStoreFile> GetFileGroupVersionReferenceAsync(Guid fileGroupGuid, string name, int storageInstanceId = 0)
        {
            return await _GetFileGroupVersionReferenceAsync(fileGroupGuid, name, storageInstanceId).ConfigureAwait(false);
        }

        /// <summary>
        /// Loads the file with its group and versions, which the path resolution needs. An unknown
        /// id returns null.
        /// </summary>
        internal async Task<IFileStoreFile> _GetFileReferenceAsync(long fileId, bool preferOriginal = false)
        {
            var file = await _GetFile(fileId, true).ConfigureAwait(false);
            if (file != null)
            {
                return await _GetFileReferenceAsync(file, preferOriginal).ConfigureAwait(false);
            }
            return null;
        }

        /// <summary>
        /// Uses _GetFileGroup with the version name, so an unknown name yields null here rather
        /// than the exception thrown by the overload below.
        /// </summary>
        internal async Task<IFileStoreFile> _GetFileGroupVersionReferenceAsync(long fileGroupId, string name)
        {
            var fileGroup = await _GetFileGroup(fileGroupId, name).ConfigureAwait(false);
            if (fileGroup != null)
            {
                return await _GetFileGroupVersionReferenceAsync(fileGroup, name).ConfigureAwait(false);
            }
            return null;
        }

        /// <summary>
        /// Grouped files resolve to a version key under filegroups/. Ungrouped files resolve to the
        /// name derived from the entity. Both use the container of the recorded storage instance,
        /// or instance 0 when none is recorded.
        /// </summary>
        internal async Task<IFileStoreFile> _GetFileReferenceAsync(Calvora.EvtaVel.Files.File file, bool preferOriginal = false)
        {
            string path = null;
            IFileStoreContainer dataStore = null;

            if (file.FileGroup != null)
            {
                dataStore = await _fileStoreManager
                        .GetContainerByName(FileStoreBaseContainersName.Data, file.FileGroup.StorageInstanceId.GetValueOrDefault()).ConfigureAwait(false);

                FileGroupVersion version = null;
                if (preferOriginal)
                {
                    // First throws InvalidOperationException when the group has no original
                    // version.
                    version = file.FileGroup.Versions.First(v => v.IsOriginal);
                }
                else
                {
                    // Otherwise the top entry of GetVersionsByPriority(true, true) is used.
                    version = file.FileGroup.GetVersionsByPriority(true, true).First();
                }

                if (version != null)
                {
                    path = $"filegroups/{file.FileGroup.Guid.ToString().ToLower()}/{version.Name}";
                }
            }
            else
            {
                dataStore = await _fileStoreManager
                        .GetContainerByName(FileStoreBaseContainersName.Data, file.StorageInstanceId.GetValueOrDefault()).ConfigureAwait(false);

                // FileRepository.UseIdAsFileName picks between the two entity-derived names.
                // _SaveFileContentAsync makes the same choice, so the reads and writes of
                // ungrouped files address the same object.
                path = FileRepository.UseIdAsFileName ? file.SimpleFileName : file.RealFileName;
            }

            if (dataStore == null)
            {
                throw new InvalidOperationException("No data file store is configured for this instance");
            }

            if (path == null)
            {
                throw new InvalidOperationException("Could not determine file path");
            }

            // The result is whatever the container returns for that path.
            return await dataStore.GetFileAsync(path).ConfigureAwait(false);
        }

        internal async Task<IFileStoreFile> _GetFileGroupVersionReferenceAsync(FileGroup fileGroup, string name)
        {
            var dataStore = await _fileStoreManager
                    .GetContainerByName(FileStoreBaseContainersName.Data, fileGroup.StorageInstanceId.GetValueOrDefault()).ConfigureAwait(false);

            if (dataStore == null)
            {
                throw new InvalidOperationException("No data file store is configured for this instance");
            }

            // The version name must match exactly, including case.
            var version = fileGroup.Versions.FirstOrDefault(v => v.Name == name);
            if (version != null)
            {
                return await dataStore.GetFileAsync($"filegroups/{fileGroup.Guid.ToString().ToLower()}/{version.Name}").ConfigureAwait(false);
            }

            // Reached when the group has no version with that name.
            throw new InvalidOperationException("No valid version for filegroup " + fileGroup.Id);
        }

        internal async Task<IFileStoreFile> _GetFileGroupVersionReferenceAsync(Guid fileGroupGuid, string versionName, int storageInstanceId = 0)
        {
            var dataStore = await _fileStoreManager
                    .GetContainerByName(FileStoreBaseContainersName.Data, storageInstanceId).ConfigureAwait(false);

            if (dataStore == null)
            {
                throw new InvalidOperationException("No data file store is configured for this instance");
            }

            // The Guid is lower-cased here, as on every write, so this key matches the keys
            // created by SaveFileAsync.
            return await dataStore.GetFileAsync($"filegroups/{fileGroupGuid.ToString().ToLower()}/{versionName}").ConfigureAwait(false);
        }

        public async Task<IFileStoreFile> SaveFileContentAsync(Calvora.EvtaVel.Files.File file, Stream stream)
        {
            // Requires Update rights, not CreateOrUpdate, so the file record must already be
            // covered by update permissions.
            await CheckAccessToEntityAsync(file, Operations.Update).ConfigureAwait(false);

            return await _SaveFileContentAsync(file, stream).ConfigureAwait(false);
        }

        internal async Task<IFileStoreFile> _SaveFileContentAsync(Calvora.EvtaVel.Files.File file, Stream stream, byte storageInstanceId = 0)
        {
            // The name is derived from the entity the same way the read path does it.
            return await _SaveFileContentAsync(FileRepository.UseIdAsFileName ? file.SimpleFileName : file.RealFileName, stream, storageInstanceId).ConfigureAwait(false);
        }

        internal async Task<IFileStoreFile> _SaveFileContentAsync(string filename, Stream stream, byte storageInstanceId = 0)
        {
            // Gets every container instance registered under the Data name.
            var containers = await _fileStoreManager.GetContainerInstancesByName(FileStoreBaseContainersName.Data).ConfigureAwait(false);

            // A non-zero instance pins the upload to that instance whatever its status. 0 lets any
            // Available instance take it.
            if (storageInstanceId > 0)
            {
                containers = containers.Where(i => i.InstanceId == storageInstanceId);
            }
            else
            {
                containers = containers.Where(s => s.Status == FileStoreContainerStatus.Available);
            }

            var contentType = default(string);

            // The content type comes from the supported-extension table when the extension is
            // known, e.g. .webp gives image/webp.
            var extension = Path.GetExtension(filename);
            if (!string.IsNullOrEmpty(extension))
            {
                contentType = supportedFileExtensions.FirstOrDefault(e => e.Extension.Equals(extension, StringComparison.OrdinalIgnoreCase))?.MimeType;
            }
            if (contentType == null)
            {
                // Other names, including a version name without an extension, fall back to the
                // file store manager's own lookup.
                _fileStoreManager.TryGetContentType(filename, out contentType);
            }

            var lastException = default(Exception);

            // Containers are tried in order, and the first successful upload is returned. If
            // instance 1 throws and instance 2 succeeds, the content ends up on 2 and the caller
            // records 2.
            foreach (var container in containers)
            {
                try
                {
                    // Rewinding between attempts makes each retry send the full content. A
                    // non-seekable stream would continue from wherever the failed attempt stopped.
                    if (stream.CanSeek)
                    {
                        stream.Position = 0;
                    }
                    return await container.UploadStreamAsync(stream, filename, contentType).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    lastException = ex;
                }
            }

            // Thrown when every container failed, carrying the last error. It is also thrown with
            // no inner exception when no container qualified at all.
            throw new InvalidOperationException("Failed to save file to any storage instance", lastException);
        }

        public async Task<IFileStoreFile> SaveFileGroupVersionContentAsync(FileGroup fileGroup, string name, Stream stream)
        {
            // Requires Update rights on the group before any bytes are written.
            await CheckAccessToEntityAsync(fileGroup, Operations.Update).ConfigureAwait(false);

            return await _SaveFileGroupVersionContentAsync(fileGroup, name, stream).ConfigureAwait(false);
        }

        internal async Task<IFileStoreFile> _SaveFileGroupVersionContentAsync(FileGroup fileGroup, string name, Stream stream, byte storageInstanceId = 0)
        {
            // Builds the same filegroups/{guid}/{name} key, with a lower-cased Guid, that
            // SaveFileAsync and the read methods use.
            return await _SaveFileContentAsync($"filegroups/{fileGroup.Guid.ToString().ToLower()}/{name}", stream, storageInstanceId).ConfigureAwait(false);
        }

        public async Task<List<Calvora.EvtaVel.Files.File>> GetFilesInGroup(long groupId, bool includeFileGroup = false, bool validateAccess = true)
        {
            // With validateAccess false, the group is listed without any check.
            // FileExistsInFolderAsync passes true.
            if (validateAccess
                && !(await _authorizationService.AuthorizeAsync(Identity.User, new DataGroup
                {
                    Id = groupId
                }, GetJalbeNorAuthorizationRequirement(Operations.Read)).ConfigureAwait(false)).Succeeded)
            {
                throw new AuthorizationException(nameof(DataGroup), groupId.ToString(), Operations.Read);
            }

            return await _GetFilesInGroup(groupId, includeFileGroup).ConfigureAwait(false);
        }

        public async Task<List<IFileStoreFile>> GetFilesContentsInGroup(long groupId)
        {
            // Read rights on the data group are required before any store lookups are made.
            if (!(await _authorizationService.AuthorizeAsync(Identity.User, new DataGroup
            {
                Id = groupId
            }, GetJalbeNorAuthorizationRequirement(Operations.Read)).ConfigureAwait(false)).Succeeded)
            {
                throw new AuthorizationException(nameof(DataGroup), groupId.ToString(), Operations.Read);
            }

            // Loads the groups so that each reference can point at the original version.
            var files = await _GetFilesInGroup(groupId, true).ConfigureAwait(false);

            var filesContents = new List<IFileStoreFile>();

            foreach (var file in files)
            {
                // Always resolves the original version for grouped files.
                var fileReference = await _GetFileReferenceAsync(file, true).ConfigureAwait(false);

                if (file.FileGroup != null)
                {
                    // Gives grouped content a readable name: a record named movie whose original
                    // is stored as original.mp4 is returned as movie.mp4. Ungrouped references
                    // keep their store name.
                    fileReference.FileName = file.Filename + Path.GetExtension(fileReference.FileName);
                }

                filesContents.Add(fileReference);
            }

            return filesContents;
        }

        internal async Task<List<Calvora.EvtaVel.Files.File>> _GetFilesInGroup(long groupId, bool includeFileGroup = false)
        {
            var list = new List<Calvora.EvtaVel.Files.File>();

            // Only files directly in this data group are returned; subfolders are not searched.
            var query = _context.Files.Where(f => f.DataGroupId == groupId);

            if (includeFileGroup)
            {
                query = query.Include(f => f.FileGroup).ThenInclude(f => f.FileGroupsVersions);
            }

            // Maps the loaded rows in one call.
            return _mapper.Map<List<DAL.Entities.File>, List<Calvora.EvtaVel.Files.File>>(await query.ToListAsync());
        }

        protected override void _AttachIdentity(IEvvavioIdentity identity)
        {
            // The base class attaches the identity first.
            base._AttachIdentity(identity);

            // The identity is passed on to the hierarchy services, so folder lookups and creation
            // during uploads run as the same user.
            _hierarchyServices?.AttachIdentity(identity);
        }

        private PlaylistClipSubType GetSubTypeFromExtension(string fileExtension)
        {
            // Matches the dot-prefixed extension exactly and case-sensitively. .DOCX or docx falls
            // through to Undefined.
            switch (fileExtension)
            {
                case ".docx":
                    return PlaylistClipSubType.Word;
                case ".xlsx":
                    return PlaylistClipSubType.Excel;
                case ".pptx":
                    return PlaylistClipSubType.Powerpoint;
                default:
                    return PlaylistClipSubType.Undefined;
            }
        }

        protected override async Task<DataGroupDeleteResult> ValidateDataGroupDeleteAsync(List<long> dataGroupsIds)
        {
            // Collects the ids of every file placed in any of the data groups about to be deleted.
            var filesIds = await _context.Files
                .Where(f => f.DataGroupId.HasValue && dataGroupsIds.Contains(f.DataGroupId.Value))
                .Select(f => f.Id).ToListAsync().ConfigureAwait(false);

            // If even one file in any of the groups is in use, the whole delete is refused and no
            // file is removed.
            if (await AreFilesInUseAsync(filesIds).ConfigureAwait(false))
            {
                return DataGroupDeleteResult.DATAGROUP_HAS_FILES_IN_USE;
            }

            // Files are deleted one at a time without forceDelete, and each call runs its own
            // delete access check.
            foreach (var fileId in filesIds)
            {
                await DeleteFileAsync(fileId).ConfigureAwait(false);
            }

            return DataGroupDeleteResult.OK;
        }

        public async Task<bool> AreFilesInUseAsync(IEnumerable<long> filesIds, bool ignorePlaylistsAndMessages = false, bool isUsedByPlayers = false)
        {
            // A file counts as in use if any listed relation has a row, and an empty filesIds
            // gives false. ignorePlaylistsAndMessages drops file clips and message inputs.
            // isUsedByPlayers adds message inputs back, so ignore=true with isUsedByPlayers=true
            // still counts messages but not clips.
            return await _context.Files
                .AnyAsync(f => filesIds.Contains(f.Id) && (
                    f.ClipDynamicInputValues.Any()
                    || f.DirectoryDirections.Any()
                    || f.DirectoryFloors.Any()
                    || f.DirectoryFloorsRotated180.Any()
                    || f.DirectoryFloorsRotated270.Any()
                    || f.DirectoryFloorsRotated90.Any()
                    || f.DirectoryOffers.Any()
                    || f.DirectoryPartnersContactEnFiles.Any()
                    || f.DirectoryPartnersContactFrFiles.Any()
                    || f.DirectoryPartnersImageEnFiles.Any()
                    || f.DirectoryPartnersImageFrFiles.Any()
                    || f.DirectoryPartnersLogoEnFiles.Any()
                    || f.DirectoryPartnersLogoFrFiles.Any()
                    || f.DirectoryRooms.Any()
                    || f.DirectoryTenantsLogoEnFiles.Any()
                    || f.DirectoryTenantsLogoFrFiles.Any()
                    || f.ExternalDataClips.Any()
                    || f.ExternalDataClipsDataNa.Any()
                    || (!ignorePlaylistsAndMessages && f.FileClips.Any())
                    || (!ignorePlaylistsAndMessages && f.MessageInputValues.Any())
                    || (isUsedByPlayers && f.MessageInputValues.Any())
                    || f.ParkingClips.Any()
                    || f.PlayerDisplayModelDynamicInputValues.Any()
                    || f.PlayerUrgentMessageConfigInputValues.Any()
                    || f.TemplateDatasources.Any()
                    || f.TemplateFiles.Any())).ConfigureAwait(false);
        }

        public async Task<(SaveResult, byte)> SaveFileWithContentAsync(Calvora.EvtaVel.Files.File file, Stream stream)
        {
            // Checked before anything is read or written.
            await CheckAccessToEntityAsync(file, Operations.CreateOrUpdate).ConfigureAwait(false);

            var repo = _repositoryProvider.GetRepository(typeof(Calvora.EvtaVel.Files.File));

            // The stream length is taken as the file size. The stream must be seekable, because it
            // is rewound several times below.
            file.Bytes = stream.Length;

            stream.Seek(0, SeekOrigin.Begin);

            // Probes the stream itself rather than a local copy, then rewinds for the upload.
            var info = await FFmpegWrapper.GetInfo(stream).ConfigureAwait(false);

            stream.Seek(0, SeekOrigin.Begin);

            // Only the formats that UpdateFileInfo marks as directly usable are accepted. Anything
            // else returns Failed with instance 0 before the record is saved.
            if (!UpdateFileInfo(file, info, stream.Length))
            {
                return (new SaveResult { Result = SaveResultTypes.Failed }, 0);
            }

            // The first persist creates or updates the record before its content is uploaded.
            var saveResult = await repo.PersistAsync(file).ConfigureAwait(false);
            if (saveResult.Result == SaveResultTypes.Failed)
            {
                return (saveResult, 0);
            }

            // Upload to file store
            stream.Seek(0, SeekOrigin.Begin);
            // Uploaded under the entity-derived name to any Available instance.
            var fileStoreResult = await _SaveFileContentAsync(file, stream).ConfigureAwait(false);
            file.StorageInstanceId = fileStoreResult.StorageInstanceId;

            // A second persist stores the instance that accepted the content, and the tuple
            // returns that instance id.
            saveResult = await repo.PersistAsync(file).ConfigureAwait(false);
            return (saveResult, file.StorageInstanceId.Value);
        }

        public async Task<(SaveResult, CopyState)> CopyFileAsync(long fileId, long copyFilesToFolderId, bool validateAccess)
        {
            // The source is loaded with its group either way. Only the access check depends on
            // validateAccess.
            var file = validateAccess
                ? await GetFile(fileId, true).ConfigureAwait(false)
                : await _GetFile(fileId, true).ConfigureAwait(false);

            if (file == null)
            {
                return (new SaveResult() { Result = SaveResultTypes.Failed }, null);
            }

            // Uses the group's storage instance when the file is grouped, otherwise the file's
            // own, and 0 when neither is set.
            var dataStore = await _fileStoreManager
                    .GetContainerByName(FileStoreBaseContainersName.Data, (file.FileGroup?.StorageInstanceId ?? file.StorageInstanceId).GetValueOrDefault()).ConfigureAwait(false);

            if (dataStore == null)
            {
                throw new InvalidOperationException("No data file store is configured for this instance");
            }

            // The source is looked up under the entity's own name, the scheme used for ungrouped
            // files. For grouped files the copy instead shares FileGroupId, so both records use
            // one group and its stored versions.
            var srcFileStoreFile = await dataStore.GetFileAsync(FileRepository.UseIdAsFileName ? file.SimpleFileName : file.RealFileName).ConfigureAwait(false);
            var srcFileStoreThumbnailFile = default(IFileStoreFile);
            // A thumbnail is copied only when it has a name of its own that differs from the main
            // file name.
            if (!string.IsNullOrEmpty(file.RealThumbnailFileName) && file.RealFileName != file.RealThumbnailFileName)
            {
                srcFileStoreThumbnailFile = await dataStore.GetFileAsync(file.RealThumbnailFileName).ConfigureAwait(false);
            }

            // Proceeds when the source is Available or its stored object was found, and fails only
            // when neither holds.
            if ((file == null || file.Status != FileStatus.Available) && srcFileStoreFile == null)
            {
                return (new SaveResult() { Result = SaveResultTypes.Failed }, null);
            }

            // The copy takes the metadata, the group id and the storage instance, is always marked
            // Available, and goes into the target folder under the same display name.
            var fileCopy = new Calvora.EvtaVel.Files.File()
            {
                Bytes = file.Bytes,
                DataGroupId = copyFilesToFolderId,
                Filename = file.Filename,
                FileType = file.FileType,
                Playlength = file.Playlength,
                ResolutionHeight = file.ResolutionHeight,
                ResolutionWidth = file.ResolutionWidth,
                AudioChannels = file.AudioChannels,
                AudioSampleRate = file.AudioSampleRate,
                Framerate = file.Framerate,
                Status = FileStatus.Available,
                ThumbnailFilename = file.ThumbnailFilename,
                FileGroupId = file.FileGroupId,
                StorageInstanceId = file.StorageInstanceId,
            };

            // Saved through the same overload, with the caller's validateAccess, before any stored
            // object is copied.
            var result = await SaveFileAsync(fileCopy, validateAccess: validateAccess).ConfigureAwait(false);

            var copyStatus = default(CopyState);
            if (result.Result != SaveResultTypes.Failed)
            {
                // The thumbnail is copied first, then the main object, each to the name derived
                // from the new record.
                if (srcFileStoreThumbnailFile != null)
                {
                    copyStatus = await dataStore.CopyFileAsync(srcFileStoreThumbnailFile, fileCopy.RealThumbnailFileName).ConfigureAwait(false);
                }

                if (srcFileStoreFile != null)
                {
                    copyStatus = await dataStore.CopyFileAsync(srcFileStoreFile, FileRepository.UseIdAsFileName ? fileCopy.SimpleFileName : fileCopy.RealFileName).ConfigureAwait(false);
                }
            }

            // copyStatus holds the result of the last copy performed. It is null when the save
            // failed or nothing was copied.
            return (result, copyStatus);
        }
    }
}
