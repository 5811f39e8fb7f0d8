/*
 * Periodically purges expired and unreferenced records and the stored files left behind by them.
 * _Execute runs the passes one after another on the same session while holding the master side of
 * a shared lock. The entity passes (display template links, clips and playlists, messages,
 * templates, directories) delete records by expiry date or when no DisplayDefinition references
 * them. The file passes then remove unused file and file group rows, and finally files in the
 * "Data" container whose id or group Guid no longer has a row. A failure in an entity pass
 * propagates and skips later passes; the file passes catch and log their own exceptions.
 */
using System.IO;
using Quartz;
using Calvora.Common;
using Microsoft.Extensions.Logging;
using Calvora.Common.DataHandler;
using Calvora.Common.Logging;
using Calvora.Common.Threading;
using Calvora.DAL.Entities;
using Microsoft.Extensions.DependencyInjection;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.BusinessLayer.Util;
using Calvora.EvtaVel.BusinessLayer.Files;
using Calvora.EvtaVel.BusinessLayer.Data.Messages;
using Calvora.EvtaVel.BusinessLayer.Playlists;
using Microsoft.EntityFrameworkCore;
using Calvora.ServerFileStore;

namespace Calvora.EvtaVel.BusinessLayer.Scheduler.Job
{
    /// <summary>
    /// Quartz will not start a second execution of this job while one is still running.
    /// </summary>
    [DisallowConcurrentExecution]
    public class CleanUselessFilesJob : BaseJob
    {

        public CleanUselessFilesJob(ISessionProvider sessionProvider, ICalvoraLogger? logger = null) : base(sessionProvider, logger) { }

        /// <summary>
        /// Being static, this one lock object is shared by every instance of the job, and _Execute
        /// only uses its master side.
        /// </summary>
        public static MasterSlavesLock Lock = new MasterSlavesLock();

        /// <summary>
        /// Runs the passes in dependency order: expired items go first so the orphan checks that
        /// follow see them gone, and row cleanup precedes the physical file sweep so that sweep
        /// compares against the ids left after every earlier deletion.
        /// </summary>
        protected override async Task _Execute(IJobExecutionContext context, ISession scope)
        {
            // Entered before the try so that ExitMasterLock in the finally only runs once the lock
            // is actually held.
            await Lock.EnterMasterLockAsync().ConfigureAwait(false);

            try
            {
                // The first five passes have no catch of their own, so an exception in any of them
                // ends the run here and the remaining passes wait for the next execution.
                await CleanExpiredDisplayTemplateLinks(logger, scope).ConfigureAwait(false);
                await CleanExpiredClips(logger, scope).ConfigureAwait(false);
                await CleanExpiredMessages(logger, scope).ConfigureAwait(false);

                await CleanUnusedTemplates(logger, scope).ConfigureAwait(false);
                await CleanUnusedDirectories(logger, scope).ConfigureAwait(false);

                // These three passes swallow and log their own exceptions, so one failing does not
                // stop the others.
                await CleanUselessDbFiles(logger, scope).ConfigureAwait(false);
                await CleanUselessDbFileGroups(logger, scope).ConfigureAwait(false);
                await DeleteUnusedFiles(logger, scope).ConfigureAwait(false);
            }
            finally
            {
                Lock.ExitMasterLock();
            }
        }

        /// <summary>
        /// Removes messages that are inactive or ended more than seven days ago, then deletes every
        /// message collection that no DisplayDefinition references, together with its messages.
        /// </summary>
        private async Task CleanExpiredMessages(ICalvoraLogger logger, ISession scope)
        {
            var context = scope.GetService<IxraNix>();
            var crawler = scope.GetService<EntitiesCrawler>();
            var mapper = scope.GetService<AutoMapper.IMapper>();
            var repositoryProvider = scope.GetService<IRepositoryProvider>();
            var messagesServices = scope.GetService<MessagesServices>();
            // Cutoff example: run at day 10 and the limit is day 3, so a message ending on day 2
            // goes and one ending on day 5 stays.
            var limit = DateTimeOffset.UtcNow.AddDays(-7);

            // All messages are loaded and filtered in memory, not in the database query.
            var allMessages = await context.MessageItem.ToListAsync().ConfigureAwait(false);
            // Active == 0 removes a message whatever its dates; otherwise it needs AlwaysShow == 0
            // and a non-null EndDate before the limit, so messages with no end date are kept.
            var messages = allMessages.Where(m => (m.Active == 0 || (m.AlwaysShow == 0 && m.EndDate != null && m.EndDate < limit))).ToList();

            logger.Log(LogLevel.Information, "Deleting {0} expired messages", messages.Count);
            var messageIds = messages.Select(m => m.Id).ToList();
            // Clip links of the doomed messages are removed in the same SaveChanges as the
            // messages themselves.
            var messageClips = await context.MessageClipItems.Where(m => messageIds.Contains(m.MessageItemId)).ToListAsync().ConfigureAwait(false);
            context.RemoveRange(messageClips);
            context.RemoveRange(messages);
            await context.SaveChangesAsync().ConfigureAwait(false);

            // Collection ids are read after the save above, and each is wrapped as a direct parent
            // of type MessageCollection for the reference lookup.
            var dbCollections = (from p in await context.MessageCollection.Select(p => p.Id).ToListAsync().ConfigureAwait(false) select new TypeWithIdentifier { EntityType = typeof(Calvora.EvtaVel.Data.Messages.MessageCollection), Identifier = p, IsDirectParent = true });
            var deletedCount = 0;
            foreach (var dbCollection in dbCollections)
            {
                // An empty result means no DisplayDefinition uses this collection, which is the
                // only test for deletion.
                var entities = await CommonUtils.GetEntitiesUsingResourceAsync(dbCollection, repositoryProvider, new List<Type> { typeof(DisplayDefinition) }, null).ConfigureAwait(false);
                if (entities.Any() == false)
                {
                    // The collection's messages are deleted and saved before DeleteCollectionAsync
                    // is called for the collection.
                    var messagesToDelete = await context.MessageItem.Where(m => m.MessageCollectionId == (long)dbCollection.Identifier).ToListAsync().ConfigureAwait(false);
                    context.RemoveRange(messagesToDelete);
                    await context.SaveChangesAsync().ConfigureAwait(false);
                    var res = await messagesServices.DeleteCollectionAsync((long)dbCollection.Identifier).ConfigureAwait(false);
                    // Any result other than Deleted is logged as a warning and not counted; the
                    // loop continues.
                    if (res.Result != DeleteResultTypes.Deleted)
                    {
                        logger.Log(LogLevel.Warning, "Failed to delete message collections {0}", dbCollection.Identifier);
                    }
                    else
                    {
                        deletedCount++;
                    }
                }
            }
            logger.Log(LogLevel.Information, "Deleted {0} message collections", deletedCount);
        }

        /// <summary>
        /// Deletes expired clips with their reference clips, then clips and playlists no
        /// DisplayDefinition uses, then link and recurrence rows left without an owner.
        /// </summary>
        private async Task CleanExpiredClips(ICalvoraLogger logger, ISession scope)
        {
            var context = scope.GetService<IxraNix>();
            var repositoryProvider = scope.GetService<IRepositoryProvider>();
            var playlistServices = scope.GetService<PlaylistServices>();

            var limit = DateTimeOffset.UtcNow.AddDays(-7);

            var allClips = await context.PlaylistElements.Include(e => e.PlaylistElementDates).Include(e => e.ReferenceClips).ToListAsync().ConfigureAwait(false);
            // A clip with no date rows never expires by date; with dates, every one must have an
            // EndDate before the limit, so a single open-ended or recent date keeps it. Inactive
            // clips go regardless.
            var clips = allClips.Where(m => m.Active == false || (m.PlaylistElementDates.Any() == true && m.PlaylistElementDates.All(d => d.EndDate != null && d.EndDate < limit))).ToList(); ;

            logger.Log(LogLevel.Information, "Deleting {0} expired clips", clips.Count);
            context.RemoveRange(clips);
            // The reference clips came with the Include above, so they can be removed alongside
            // their clips in one save.
            context.RemoveRange(clips.SelectMany(e => e.ReferenceClips));
            await context.SaveChangesAsync().ConfigureAwait(false);
            clips.ForEach(c => logger.Log(LogLevel.Information, "Deleted expired clip {0}", !string.IsNullOrEmpty(c.ClipTitle) ? c.ClipTitle : c.Id.ToString()));

            // Ids are re-read after the save, so only surviving clips are checked for references.
            var dbClips = (from p in await context.PlaylistElements.Select(p => p.Id).ToListAsync().ConfigureAwait(false) select new TypeWithIdentifier { EntityType = typeof(Calvora.EvtaVel.Playlist.Clips.Clip), Identifier = p, IsDirectParent = true });

            var deletedCount = 0;
            foreach (var dbClip in dbClips)
            {
                var entities = await CommonUtils.GetEntitiesUsingResourceAsync(dbClip, repositoryProvider, new List<Type> { typeof(DisplayDefinition) }, null).ConfigureAwait(false);
                if (entities.Any() == false)
                {
                    var res = await playlistServices.DeleteClipAsync((long)dbClip.Identifier).ConfigureAwait(false);

                    if (res.Result != DeleteResultTypes.Deleted)
                    {
                        logger.Log(LogLevel.Warning, "Failed to delete orphaned clip {0}", dbClip.Identifier);
                    }
                    else
                    {
                        logger.Log(LogLevel.Information, "Deleted orphaned clip {0}", dbClip.Identifier);
                        deletedCount++;
                    }
                }
            }
            logger.Log(LogLevel.Information, "Deleted {0} orphaned clips", deletedCount);

            var dbPlaylists = (from p in await context.Playlists.Select(p => p.Id).ToListAsync().ConfigureAwait(false) select new TypeWithIdentifier { EntityType = typeof(Calvora.EvtaVel.Playlist.PlaylistDefinition), Identifier = p, IsDirectParent = true });
            deletedCount = 0;
            foreach (var dbClip in dbPlaylists)
            {
                var entities = await CommonUtils.GetEntitiesUsingResourceAsync(dbClip, repositoryProvider, new List<Type> { typeof(DisplayDefinition) }, null).ConfigureAwait(false);
                if (entities.Any() == false)
                {
                    // The loop variable is named dbClip but holds playlist identifiers here.
                    var res = await playlistServices.DeletePlaylistAsync((long)dbClip.Identifier, true).ConfigureAwait(false);

                    if (res.Result != DeleteResultTypes.Deleted)
                    {
                        logger.Log(LogLevel.Warning, "Failed to delete playlist {0}", dbClip.Identifier);
                    }
                    else
                    {
                        deletedCount++;
                    }
                }
            }
            logger.Log(LogLevel.Information, "Deleted {0} orphaned playlists", deletedCount);

            // Delete orphaned clip recurrences options
            {
                // Runs after all clip deletions so links to any clip removed above are caught.
                var clipIds = await context.PlaylistElements.Select(e => e.Id).ToListAsync().ConfigureAwait(false);
                // ExecuteDeleteAsync issues the delete directly in the database without going
                // through tracked entities or SaveChanges.
                var deleted = await context.LinkClipRecurrenceOptions.Where(l => !clipIds.Contains(l.PlaylistElementId)).ExecuteDeleteAsync().ConfigureAwait(false);
                logger.Log(LogLevel.Information, "Deleted {0} orphaned link clip recurrences", deleted);
            }

            // Delete orphaned recurrences (after deleting link clip recurrences)
            {
                // Must follow the link cleanup: a recurrence option is kept only while some
                // remaining link row still points at it.
                var recurrenceOptionIds = await context.LinkClipRecurrenceOptions.Select(e => e.RecurrenceOptionId).ToListAsync().ConfigureAwait(false);
                var deleted = await context.RecurrenceOptions.Where(l => !recurrenceOptionIds.Contains(l.Id)).ExecuteDeleteAsync().ConfigureAwait(false);
                logger.Log(LogLevel.Information, "Deleted {0} orphaned recurrences", deleted);
            }
        }

        /// <summary>
        /// Removes player display templates that are inactive or whose dates all ended before the
        /// seven-day limit, then those no DisplayDefinition references.
        /// </summary>
        private async Task CleanExpiredDisplayTemplateLinks(ICalvoraLogger logger, ISession scope)
        {
            var limit = DateTimeOffset.UtcNow.AddDays(-7);
            var context = scope.GetService<IxraNix>();
            var repositoryProvider = scope.GetService<IRepositoryProvider>();

            var allTemplates = await context.PlayerDisplayTemplates.Include(pd => pd.PlayerDisplayTemplateDates).ToListAsync().ConfigureAwait(false);
            // Same rule as clips: without date rows a template only goes when Active == 0.
            var templates = allTemplates.Where(m => m.Active == 0 || (m.PlayerDisplayTemplateDates.Any() == true && m.PlayerDisplayTemplateDates.All(d => d.EndDate != null && d.EndDate < limit))).ToList();
            logger.Log(LogLevel.Information, "Deleting {0} expired display templates", templates.Count);
            context.RemoveRange(templates);
            await context.SaveChangesAsync().ConfigureAwait(false);

            // Ids are re-read after the first save, so templates already removed are not checked
            // again.
            var dbTemplates = (from p in await context.PlayerDisplayTemplates.Select(p => p.Id).ToListAsync().ConfigureAwait(false) select new TypeWithIdentifier { EntityType = typeof(Calvora.EvtaVel.Display.DisplayTemplateLink), Identifier = p, IsDirectParent = true });
            var count = 0;
            foreach (var dbLink in dbTemplates)
            {
                var entities = await CommonUtils.GetEntitiesUsingResourceAsync(dbLink, repositoryProvider, new List<Type> { typeof(DisplayDefinition) }, null).ConfigureAwait(false);
                if (entities.Any() == false)
                {
                    count++;
                    // The entity is taken from the list loaded at the start, which already holds
                    // every surviving template; removals accumulate and are saved once after the
                    // loop.
                    context.Remove(allTemplates.First(t => t.Id.Equals(dbLink.Identifier)));
                }
            }
            logger.Log(LogLevel.Information, "Deleting {0} orphaned display templates", count);
            await context.SaveChangesAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes each template that no DisplayDefinition references through DeleteTemplateAsync,
        /// counting only results of Deleted.
        /// </summary>
        private async Task CleanUnusedTemplates(ICalvoraLogger logger, ISession scope)
        {
            var context = scope.GetService<IxraNix>();
            var repositoryProvider = scope.GetService<IRepositoryProvider>();
            var templatesServices = scope.GetService<Templates.TemplatesServices>();

            var dbTemplates = (from p in await context.Templates.Select(p => p.Id).ToListAsync().ConfigureAwait(false) select new TypeWithIdentifier { EntityType = typeof(Calvora.EvtaVel.Template.TemplateDefinition), Identifier = p, IsDirectParent = true });

            var count = 0;
            foreach (var dbTemplate in dbTemplates)
            {
                var entities = await CommonUtils.GetEntitiesUsingResourceAsync(dbTemplate, repositoryProvider, new List<Type> { typeof(DisplayDefinition) }, null).ConfigureAwait(false);
                if (entities.Any() == false)
                {
                    var res = await templatesServices.DeleteTemplateAsync((long)dbTemplate.Identifier).ConfigureAwait(false);
                    if (res.Result != DeleteResultTypes.Deleted)
                    {
                        logger.Log(LogLevel.Warning, "Failed to delete template {0}", dbTemplate.Identifier);
                    }
                    else
                    {
                        count++;
                    }
                }
            }
            logger.Log(LogLevel.Information, "Deleted {0} orphaned templates", count);
        }

        /// <summary>
        /// Deletes each directory that no DisplayDefinition references through
        /// DeleteDirectoryAsync, counting only results of Deleted.
        /// </summary>
        private async Task CleanUnusedDirectories(ICalvoraLogger logger, ISession scope)
        {
            var context = scope.GetService<IxraNix>();
            var repositoryProvider = scope.GetService<IRepositoryProvider>();
            var directoryServices = scope.GetService<Directory.DirectoryServices>();

            var dbDirectories = (from p in await context.Directories.Select(p => p.Id).ToListAsync().ConfigureAwait(false) select new TypeWithIdentifier { EntityType = typeof(Calvora.EvtaVel.Data.Directory.Directory), Identifier = p, IsDirectParent = true });

            var count = 0;
            foreach (var dbDirectory in dbDirectories)
            {
                var entities = await CommonUtils.GetEntitiesUsingResourceAsync(dbDirectory, repositoryProvider, new List<Type> { typeof(DisplayDefinition) }, null).ConfigureAwait(false);
                if (entities.Any() == false)
                {
                    var res = await directoryServices.DeleteDirectoryAsync((long)dbDirectory.Identifier).ConfigureAwait(false);
                    if (res.Result != DeleteResultTypes.Deleted)
                    {
                        logger.Log(LogLevel.Warning, "Failed to delete directory {0}", dbDirectory.Identifier);
                    }
                    else
                    {
                        count++;
                    }
                }
            }
            logger.Log(LogLevel.Information, "Deleted {0} directories", count);
        }

        /// <summary>
        /// Deletes the file rows FilesServices reports as unused, one by one.
        /// </summary>
        private async Task CleanUselessDbFiles(ICalvoraLogger? logger, ISession scope)
        {
            try
            {
                var filesServices = (FilesServices)scope.GetService(typeof(FilesServices));
                // A GodIdentity is attached to the service before any of its calls are made.
                var context = new GodIdentity();
                filesServices.AttachIdentity(context);

                var fileToDeleteList = await filesServices.GetFilesUnusedAsync().ConfigureAwait(false);
                // An exception from any delete ends the loop, leaving the remaining files for a
                // later run.
                foreach (var file in fileToDeleteList)
                {
                    await filesServices.DeleteFileAsync(file.Id, false).ConfigureAwait(false);

                    logger?.Log(LogLevel.Information, "Deleted db file " + file.RealFileName + " because not used anymore");
                }
            }
            catch (Exception x)
            {
                logger?.Log(LogLevel.Error, x, "Exception trying to clean db files");
            }
        }

        /// <summary>
        /// Same pattern as CleanUselessDbFiles, applied to file groups returned by
        /// GetFileGroupsUnusedAsync.
        /// </summary>
        private async Task CleanUselessDbFileGroups(ICalvoraLogger? logger, ISession scope)
        {
            try
            {
                var filesServices = (FilesServices)scope.GetService(typeof(FilesServices));
                var context = new GodIdentity();
                filesServices.AttachIdentity(context);

                var fileToDeleteList = await filesServices.GetFileGroupsUnusedAsync().ConfigureAwait(false);
                foreach (var fileGroup in fileToDeleteList)
                {
                    await filesServices.DeleteFileGroupAsync(fileGroup.Id).ConfigureAwait(false);

                    logger?.Log(LogLevel.Information, $"Deleted db file group " + fileGroup.Id + " because not used anymore");
                }
            }
            catch (Exception x)
            {
                logger?.Log(LogLevel.Error, x, "Exception trying to clean db file groups");
            }
        }

        /// <summary>
        /// Scans the "Data" container and deletes stored files whose owning row is gone, matching
        /// root files by numeric id and files under "filegroups" by group Guid.
        /// </summary>
        private async Task DeleteUnusedFiles(ICalvoraLogger? logger, ISession scope)
        {
            try
            {
                var mainFilesContainer = await ((IFileStoreManager)scope.GetService(typeof(IFileStoreManager))).GetContainerByName("Data").ConfigureAwait(false);
                var dbContext = scope.GetService<IxraNix>();

                // Both lists are read once before the scan, after the row cleanup passes have been
                // saved.
                var usedFileIds = await dbContext.Files.Select(f => f.Id).ToListAsync().ConfigureAwait(false);
                var usedFileGroupGuids = await dbContext.FileGroups.Select(f => f.Guid).ToListAsync().ConfigureAwait(false);

                await foreach (var file in mainFilesContainer.GetFilesAsync(true).ConfigureAwait(false))
                {
                    var directoryPath = Path.GetDirectoryName(file.FileName);
                    // A root-level entry is named by its file id, so "42.png" parses to 42 and is
                    // deleted only when no file row has id 42; names that do not parse as a number
                    // are left alone.
                    if (string.IsNullOrEmpty(directoryPath))
                    {
                        if (long.TryParse(Path.GetFileNameWithoutExtension(file.FileName), out var fileId) && !usedFileIds.Contains(fileId))
                        {
                            // Uses logger without the null check applied in the catch below.
                            logger.Log(LogLevel.Information, "Deleting file {0}", file.FileName);
                            file.DeleteFile();
                            await file.PersistAsync().ConfigureAwait(false);
                        }
                    }
                    else if (directoryPath.StartsWith("filegroups") && Guid.TryParse(directoryPath[11..], out var fileGroupGuid) && !usedFileGroupGuids.Contains(fileGroupGuid))
                    {
                        logger.Log(LogLevel.Information, "Deleting file {0}", file.FileName);
                        // Each DeleteFile call is followed by PersistAsync on the same entry.
                        file.DeleteFile();
                        await file.PersistAsync().ConfigureAwait(false);
                    }
                }
            }
            catch (Exception x)
            {
                logger?.Log(LogLevel.Error, x, "Exception trying to clean unused files");
            }
        }
    }
}
