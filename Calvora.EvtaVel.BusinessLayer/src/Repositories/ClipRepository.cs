/*
 * Loads playlist elements from the database with every per-type extension table eagerly included,
 * and turns each one into the matching Clip subclass through AutoMapper, chosen by its stored type
 * code. GetAsync and GetByListAsync fetch entities through base-class helpers and pass each
 * through ParseClip, while the static GetQuery builds the same include graph over any context, so
 * static callers can reuse it. EndBatch works on batchedDbEntities from the base class: it
 * renumbers each affected playlist's elements before the base EndBatch runs. PersistAsync resets
 * alert counters before delegating, and the parent lookup reports the owning playlist plus any
 * reference clips that point at the element.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.Playlist.Clips;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using DirectoryClip = Calvora.EvtaVel.Playlist.Clips.DirectoryClip;
using ExternalDataClip = Calvora.EvtaVel.Playlist.Clips.ExternalDataClip;
using FacebookClip = Calvora.EvtaVel.Playlist.Clips.FacebookClip;
using GoogleClip = Calvora.EvtaVel.Playlist.Clips.GoogleClip;
using InputSourceClip = Calvora.EvtaVel.Playlist.Clips.InputSourceClip;
using LiveStreamClip = Calvora.EvtaVel.Playlist.Clips.LiveStreamClip;
using MessageClip = Calvora.EvtaVel.Playlist.Clips.MessageClip;
using ParkingClip = Calvora.EvtaVel.Playlist.Clips.ParkingClip;
using ReferenceClip = Calvora.EvtaVel.Playlist.Clips.ReferenceClip;
using ScheduleClip = Calvora.EvtaVel.Playlist.Clips.ScheduleClip;
using TransportClip = Calvora.EvtaVel.Playlist.Clips.TransportClip;
using WeatherClip = Calvora.EvtaVel.Playlist.Clips.WeatherClip;
using WebPageClip = Calvora.EvtaVel.Playlist.Clips.WebPageClip;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    /// <summary>
    /// Repository class that instantiates a specific playlist extension object based on its database type.
    /// </summary>
    public class ClipRepository : BaseJalbeNorNumericalRepository<Clip, PlaylistElement>
    {
        public ClipRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, BusinessLayer.Common.IUpdateNotifierService updateNotifierService = null, ILogger logger = null)
            : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        {
        }

        /// <summary>
        /// Clips report the PLAYLIST share type, so they fall under the permission category of
        /// playlists rather than one of their own.
        /// </summary>
        protected override ObjectPermissionsObjectType ObjectShareType => ObjectPermissionsObjectType.PLAYLIST;

        /// <summary>
        /// Returns null when no row matches, and also when ParseClip recognises no clip class for
        /// the row's type.
        /// </summary>
        public async override Task<IBaseEntity> GetAsync(object identifier, System.Threading.CancellationToken cancellationToken = default)
        {
            var playlistElement = await _GetDatabaseEntityAsync(identifier).ConfigureAwait(false);
            if (playlistElement != null)
                return ParseClip(playlistElement, _mapper);

            return null;
        }


        /// <summary>
        /// Rows whose type maps to no clip class are dropped, so the result can be shorter than the
        /// identifier list; its order is whatever the base helper returns.
        /// </summary>
        public async override Task<IEnumerable<IBaseEntity>> GetByListAsync(IEnumerable<object> identifiers, System.Threading.CancellationToken cancellationToken = default)
        {
            var result = new List<Clip>();
            var playlistElements = await _GetDatabaseEntitiesAsync(identifiers).ConfigureAwait(false);
            foreach (var playlistElement in playlistElements)
            {
                var clip = ParseClip(playlistElement, _mapper);
                if (clip != null)
                    result.Add(clip);
            }

            return result;
        }

        /// <summary>
        /// Return a IQueriable containing the query that pulls the playlistitems and all their extension data.
        /// </summary>
        protected override IQueryable<PlaylistElement> GetQuery()
        {
            return GetQuery(_context);
        }

        /// <summary>
        /// Return a IQueriable containing the query that pulls the playlistitems and all their extension data.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static IQueryable<PlaylistElement> GetQuery(IxraNix context)
        {
            // Every extension navigation is included so the mapper finds the per-type data
            // whatever the element's type; a navigation left out here would be null during
            // mapping. ImmoClip, TransportClip and ParkingClip appear twice because each
            // Include/ThenInclude chain loads only one branch below them.
            return context.PlaylistElements
                .Include(p => p.ExternalDataClips)
                    .ThenInclude(c => c.ExternalDataClipParkingSettings)
                        .ThenInclude(p => p.ExternalDataClipParkingSettingsStatusFilters)
                .Include(p => p.FileClip)
                .Include(p => p.MessageClip).ThenInclude(m => m.MessageClipItems)
                .Include(p => p.WeatherClip)
                .Include(p => p.WebPageClip)
                .Include(p => p.PlaylistSourceClip).ThenInclude(p => p.TargetPlaylistNavigation)
                .Include(p => p.TemplateClip)
                .Include(p => p.DirectoryClip).ThenInclude(dc => dc.DirectoryClipCategoryFilters)
                .Include(p => p.ScheduleClip).ThenInclude(sc => sc.ScheduleClipResourceFilters)
                .Include(p => p.ImmoClip).ThenInclude(ic => ic.LinkImmoClipDataFilters).ThenInclude(l => l.ImmoDataFilter)
                .Include(p => p.ImmoClip).ThenInclude(ic => ic.ImmoClipListingOptions)
                .Include(p => p.TransportClip).ThenInclude(tc => tc.TransportClipStopFilters)
                .Include(p => p.TransportClip).ThenInclude(tc => tc.TransportClipRouteFilters)
                .Include(p => p.ParkingClip).ThenInclude(pc => pc.ParkingClipStatusFilters)
                .Include(p => p.ParkingClip).ThenInclude(pc => pc.ParkingClipParkings)
                .Include(c => c.ClipDynamicInputValues)
                .Include(c => c.LinkClipRecurrenceOptions).ThenInclude(lcr => lcr.RecurrenceOption)
                .Include(c => c.PlaylistElementsFontFamilies)
                .Include(c => c.PlaylistElementLanguages)
                .Include(c => c.PlaylistElementDates)
                .Include(p => p.GoogleClip)
                .Include(p => p.InputSourceClip)
                .Include(p => p.LiveStreamClip)
                .Include(p => p.FacebookClip)
                .Include(p => p.ReferenceClip)
                .Include(p => p.OutlookCalendarClip).ThenInclude(o => o.OutlookCalendarClipResourceFilters)
                .Include(p => p.Office365Clip);
        }

        /// <summary>
        /// Parses a <see cref="PlaylistElement"/> to the correct <see cref="Clip"/>.
        /// </summary>
        /// <param name="playlistElement">PlaylistElement to parse.</param>
        /// <param name="mapper">Mapper used to convert database entities to complex c# objects.</param>
        /// <returns></returns>
        public static Clip ParseClip(PlaylistElement playlistElement, IMapper mapper)
        {
            if (playlistElement == null)
                return null;

            Clip clip = null;

            var dataClip = playlistElement;

            // Type is converted to int and cast to the enum; a value with no named member still
            // casts and lands in the default branch.
            var type = (PlaylistClipType)Convert.ToInt32(dataClip.Type);
            switch (type)
            {
                case PlaylistClipType.Media:
                    clip = mapper.Map<PlaylistElement, MediaClip>(dataClip);
                    break;

                case PlaylistClipType.Message:
                    clip = mapper.Map<PlaylistElement, MessageClip>(dataClip);
                    break;

                case PlaylistClipType.ExternalData:
                    clip = mapper.Map<PlaylistElement, ExternalDataClip>(dataClip);
                    break;

                case PlaylistClipType.Weather:
                    clip = mapper.Map<PlaylistElement, WeatherClip>(dataClip);
                    break;

                case PlaylistClipType.Directory:
                    clip = mapper.Map<PlaylistElement, DirectoryClip>(dataClip);
                    break;

                case PlaylistClipType.Schedule:
                    clip = mapper.Map<PlaylistElement, ScheduleClip>(dataClip);
                    break;

                case PlaylistClipType.WebPage:
                    clip = mapper.Map<PlaylistElement, WebPageClip>(dataClip);
                    break;

                case PlaylistClipType.Playlist:
                    clip = mapper.Map<PlaylistElement, PlaylistClip>(dataClip);
                    break;

                case PlaylistClipType.StaticTemplate:
                    clip = mapper.Map<PlaylistElement, StaticClip>(dataClip);
                    break;

                case PlaylistClipType.Transport:
                    clip = mapper.Map<PlaylistElement, TransportClip>(dataClip);
                    break;

                case PlaylistClipType.Parking:
                    clip = mapper.Map<PlaylistElement, ParkingClip>(dataClip);
                    break;

                case PlaylistClipType.GoogleSlides:
                    clip = mapper.Map<PlaylistElement, GoogleClip>(dataClip);
                    break;

                case PlaylistClipType.InputSource:
                    clip = mapper.Map<PlaylistElement, InputSourceClip>(dataClip);
                    break;

                case PlaylistClipType.LiveStream:
                    clip = mapper.Map<PlaylistElement, LiveStreamClip>(dataClip);
                    break;

                case PlaylistClipType.Facebook:
                    clip = mapper.Map<PlaylistElement, FacebookClip>(dataClip);
                    break;

                case PlaylistClipType.ReferenceClip:
                    clip = mapper.Map<PlaylistElement, ReferenceClip>(dataClip);
                    break;

                // Types without an explicit case are resolved by asking each class from
                // Clip.GetAllClipTypes, through its public static ValidateType(type, subTypeName),
                // whether it handles this pair; classes without that method are skipped.
                default:
                    var subType = (PlaylistClipSubType)Convert.ToInt32(dataClip.SubType);
                    foreach (var nestedClipType in Clip.GetAllClipTypes())
                    {
                        var method = nestedClipType.GetMethod("ValidateType");
                        // The sub-type is passed by its enum name, not its number; the first class
                        // whose ValidateType returns true wins, and if none does, clip stays null.
                        if (method != null && (bool)method.Invoke(null, new object[] { type, subType.ToString() }))
                        {
                            // The non-generic Map targets the runtime type; the `as` cast gives
                            // null if the mapped object is not a Clip. The break below leaves only
                            // the foreach, and the later break leaves the switch.
                            clip = mapper.Map(dataClip, typeof(PlaylistElement), nestedClipType) as Clip;
                            break;
                        }
                    }

                    break;
            }


            return clip;
        }

        /// <summary>
        /// Rebalances the positions of the batched clips within their playlists.
        /// </summary>
        /// <returns></returns>
        public async override Task<SaveResult> EndBatch()
        {
            // Batched entities are grouped by PlaylistId so each playlist is renumbered once,
            // however many of its clips the batch touched.
            foreach (var playlist in batchedDbEntities.GroupBy(c => c.PlaylistId))
            {
                // The current elements are loaded with tracking so the position changes made below
                // are saved by the base EndBatch. They are ordered by Position, and rows whose
                // EntityState is Deleted are filtered out in memory after loading.
                var dbClips = (await _context.PlaylistElements.AsTracking().Where(c => c.PlaylistId == playlist.Key).OrderBy(c => c.Position).ToListAsync().ConfigureAwait(false)).Where(c => c.EntityState != Calvora.Common.EntityState.Deleted).ToList();

                // Siblings that are not part of the batch get SkipBeforeTrack set; their Position
                // is still rewritten below.
                foreach (var clip in dbClips.Where(c => !playlist.Any(oc => oc.Id == c.Id)))
                    clip.SkipBeforeTrack = true;

                // Batched clips are placed in ascending order of requested Position, so earlier
                // placements shift the indexes later ones see; batched clips marked Deleted are
                // not reinserted.
                foreach (var clip in playlist.OrderBy(c => c.Position).Where(c => c.EntityState != Calvora.Common.EntityState.Deleted))
                {
                    var index = 0;

                    var dbClip = clip.Id > 0 ? dbClips.FirstOrDefault(c => c.Id == clip.Id) : null;

                    // Position 0 on an existing clip keeps its current slot: the index is taken
                    // before removal. Example: [A,B,C] with B at Position 0 gives index 1, and
                    // after removal and insertion the list is [A,B,C] again.
                    if (dbClip != null && clip.Position == 0)
                    {
                        index = dbClips.FindIndex(c => c.Id == clip.Id);
                        dbClips.Remove(dbClip);
                    }
                    else
                    {
                        if (dbClip != null)
                            dbClips.Remove(dbClip);
                        // A positive Position is 1-based (Position 2 gives index 1). Zero or
                        // negative counts from the end of the list after removal: with 3
                        // remaining, -1 gives 3 (append), -2 gives 2 (before the last), and 0
                        // gives 4, which is clamped to 3.
                        if (clip.Position > 0)
                            index = clip.Position - 1;
                        else
                            index = dbClips.Count + clip.Position + 1;
                    }

                    // Clamping keeps Insert in range; for example, Position -10 with 3 remaining
                    // gives -6, which becomes 0, the front.
                    if (index < 0)
                        index = 0;

                    if (index > dbClips.Count)
                        index = dbClips.Count;

                    dbClips.Insert(index, clip);
                }

                // Consecutive renumbering from 1 removes any gaps or duplicates left by the
                // requested positions; for example, [A,X,B] becomes 1, 2, 3.
                var newPosition = 1;
                foreach (var clip in dbClips)
                {
                    clip.Position = newPosition;
                    newPosition++;
                }
            }

            // The base EndBatch runs only after every playlist has been renumbered, so the new
            // positions go out with the batch.
            return await base.EndBatch().ConfigureAwait(false);
        }

        public async override Task<SaveResult> PersistAsync(IBaseEntity resource, IEnumerable<IBaseEntity> resourcesToDelete, bool saveChanges = true)
        {
            var clip = resource as Clip;
            // Every save through this repository zeroes ExceptionCount and clears
            // FirstAlertSentDateTime, so error and alert tracking restarts for the clip.
            clip.ExceptionCount = 0;
            clip.FirstAlertSentDateTime = null;
            return await base.PersistAsync(clip, resourcesToDelete, saveChanges).ConfigureAwait(false);
        }

        /// <summary>
        /// Get the entity's parent and their type
        /// </summary>
        /// <param name="identifier"></param>
        /// <returns></returns>
        public async override Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            return await GetParentsTypeWithIdentifierAsync(_context, identifier).ConfigureAwait(false);
        }

        /// <summary>
        /// Get the entity's parent and their type
        /// </summary>
        /// <param name="identifier"></param>
        /// <returns></returns>
        public async static Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(IxraNix context, object identifier)
        {
            var playlistType = typeof(Calvora.EvtaVel.Playlist.PlaylistDefinition);
            // The identifier must be a boxed long, because the unboxing cast rejects other numeric
            // types. At most one row matches the Id, and it yields the owning playlist only when
            // PlaylistId is set.
            var results = await context.PlaylistElements.Where(c => c.Id == (long)identifier && c.PlaylistId.HasValue).Select(p => new TypeWithIdentifier { EntityType = playlistType, Identifier = p.PlaylistId }).ToListAsync().ConfigureAwait(false);
            // Elements whose ReferenceClip targets this element are also parents. They are
            // reported as ReferenceClip entries by their own Id, with ReferencedFrom and
            // ReferencedFromIdentifier pointing back to the queried clip.
            var referenceclips = await context.PlaylistElements.Include(c => c.ReferenceClip).Where(c => c.ReferenceClip.TargetPlaylistElementId == (long)identifier).ToListAsync().ConfigureAwait(false);
            results.AddRange(referenceclips.Select(p => new TypeWithIdentifier { EntityType = typeof(Calvora.EvtaVel.Playlist.Clips.ReferenceClip), Identifier = p.Id, ReferencedFrom = typeof(Clip), ReferencedFromIdentifier = identifier }).ToList());
            return results;
        }

    }
}
