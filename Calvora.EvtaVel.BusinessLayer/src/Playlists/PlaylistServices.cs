/*
 * Provides the business operations for playlists, their clips, tags and playlist data groups, plus
 * clip settings such as dynamic fields, external data, recurrence and directory filters. Most
 * public methods first call an access check with a stub entity that carries only the Id and the
 * requested operation, and only then read or write. They go either through a repository from
 * _repositoryProvider or straight through the EF context. The underscore-prefixed internal methods
 * do the same reads without any check, for callers that have already checked. Clip titles come
 * from one SQL table-valued function call; they fill display titles and also become name entries
 * for deletion logs. Multi-entity writes run inside a repository batch that EndBatch closes with a
 * single result.
 */
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Microsoft.AspNetCore.Authorization;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using AutoMapper;
using CsvHelper.Configuration.Attributes;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL;
using Calvora.DAL.Entities;
using Calvora.EvtaVel;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.BusinessLayer.Repositories;
using Calvora.EvtaVel.BusinessLayer.Util;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Playlist.Tag;
using Calvora.EvtaVel.Template;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Calvora.Common.Hierarchy;
using AccessGraphNode = Calvora.Common.Hierarchy.AccessGraphNode;
using Calvora.EvtaVel.BusinessLayer.Logs;
using EvvavioBaseServices = Calvora.EvtaVel.BusinessLayer.EvvavioBaseServices;
using Microsoft.Data.SqlClient;
using Playlist = Calvora.DAL.Entities.Playlist;
using EntityState = Calvora.Common.EntityState;
using DataGroup = Calvora.Common.DataGroup;
using MessageClip = Calvora.EvtaVel.Playlist.Clips.MessageClip;
using ReferenceClip = Calvora.EvtaVel.Playlist.Clips.ReferenceClip;

namespace Calvora.EvtaVel.BusinessLayer.Playlists
{
    public class PlaylistServices: EvvavioBaseServices
    {   

    /// <summary>
    /// hierarchyServices is optional; GetDataGroupsByAccountGroup and GetDataGroup go through
    /// _hierarchyServices.
    /// </summary>
    public PlaylistServices(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, AutoMapper.IMapper mapper, HierarchyServices hierarchyServices = null) : base(context, authorizationService, mapper, hierarchyServices, null, repositoryProvider)
      {
      }

        public async Task<PlaylistDefinition> GetPlaylistAsync(long playlistId)
        {
            // The check needs only the Id, so a stub definition stands in for the playlist; the
            // repository is only queried if the check does not throw. The as cast yields null if
            // the repository returns anything other than a PlaylistDefinition.
            await CheckAccessToEntityAsync(new PlaylistDefinition { Id = playlistId }, Operations.Read).ConfigureAwait(false);
            return await _repositoryProvider.GetRepository(typeof(PlaylistDefinition)).GetAsync(playlistId).ConfigureAwait(false) as PlaylistDefinition;
        }
        
        public async Task<IEnumerable<Clip>> GetClipsForPlaylistAsync(long playlistId, bool calculateTitles = false, bool replaceReferenceBySource = false)
        {
            // Uses CheckAccessToPlaylist, which calls the authorization service directly and
            // throws AuthorizationException when the Read requirement fails.
            await CheckAccessToPlaylist(playlistId, Operations.Read).ConfigureAwait(false);
            // The related repository keyed by the playlist type and List<Clip> returns the
            // playlist's clips as a plain object, hence the as cast.
            var dict = await _repositoryProvider.GetRepositoryRelated(typeof(PlaylistDefinition), typeof(List<Clip>)).GetAsync(playlistId).ConfigureAwait(false);
            var clips = dict as IEnumerable<Clip>;
            // Targets are loaded when either flag is set, because both the title step and the
            // replacement step read TargetClip.
            if (calculateTitles || replaceReferenceBySource)
            {
                List<ReferenceClip> referenceClips = clips.Where(c => c.ClipType == PlaylistClipType.ReferenceClip).Select(c => c as ReferenceClip).ToList();
                var referenceClipsIds = referenceClips.Select(c => c.TargetClipId).Distinct();
                // One query loads every distinct target into a dictionary keyed by clip Id, rather
                // than one query per reference.
                var reference = await ClipRepository.GetQuery(_context).Where(c => referenceClipsIds.Contains(c.Id)).ToDictionaryAsync(c => c.Id, c => c).ConfigureAwait(false);
                foreach (var r in referenceClips)
                {
                    // A reference whose target is not found keeps its TargetClip as it was.
                    if (reference.TryGetValue(r.TargetClipId, out var referenceClip))
                    {
                        r.TargetClip = ClipRepository.ParseClip(referenceClip, _mapper);
                    }
                }
            }

            if (calculateTitles)
            {
                // The union adds each reference's target so that target titles are computed in the
                // same single title query; Union drops duplicates by default equality.
                var referenceResource = clips.Where(c => c.ClipType == PlaylistClipType.ReferenceClip).Select(c => (c as ReferenceClip).TargetClip);
                await GetClipsTitles(clips.Union(referenceResource)).ConfigureAwait(false);
            }
            if (replaceReferenceBySource)
            {
                // Copied to a list so that reference slots can be overwritten in place. Example:
                // reference Id 5 at Order 3 targeting clip 9 becomes clip 9's object with
                // IsReferenced true, ReferenceId 5 and Order 3.
                var c = clips.ToList();
                for (var i = 0; i < c.Count; i++)
                {
                    var source = c[i];
                    if (source.ClipType == PlaylistClipType.ReferenceClip)
                    {
                        // The order is read before the slot is overwritten, so the result keeps
                        // the reference's position rather than the target's own Order.
                        var order = source.Order;
                        c[i] = (source as ReferenceClip).TargetClip;
                        c[i].IsReferenced = true;
                        c[i].ReferenceId = source.Id;
                        c[i].Order = order;
                    }
                }
                clips = c;
            }
            return clips;
        }

        public async Task GetClipsTitles(IEnumerable<Clip> clips)
        {
            try
            {
                // Each clip serves as both key source and payload; the callback writes the
                // English, French and German default titles from that clip's language-to-title
                // map.
                await GetClipsTitles(clips.Select(c => (c.Id, c)), (clip, titles) =>
                {
                    clip.DefaultTitleEn = GetClipsTitle(titles, "en");
                    clip.DefaultTitleFr = GetClipsTitle(titles, "fr");
                    clip.DefaultTitleDe = GetClipsTitle(titles, "de");
                }).ConfigureAwait(false);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Matches by substring on the language key and takes the first hit in dictionary order.
        /// Example: {"en-US": "Hello", "und": "X"} gives "Hello" for "en", and "X" for "fr" because
        /// no key contains "fr".
        /// </summary>
        private string GetClipsTitle(IDictionary<string, string> titles, string code)
        {
            var title = titles.Where(t => t.Key.Contains(code)).Select(t => t.Value).FirstOrDefault();
            if (title == null)
            {
                // Falls back to the "und" entry; when that is also absent, FirstOrDefault returns
                // a default pair whose Value is null, so the title is null.
                title = titles.FirstOrDefault(t => t.Key == "und").Value;
            }
            return title;
        }

        /// <summary>
        /// Sends all clip ids to the database in one call, then passes each clip and its
        /// language-code-to-title map to callback. ClipType is any payload type the caller pairs
        /// with an Id. Clips with no title rows get no callback, so their fields stay untouched.
        /// The clips sequence is enumerated twice, once to build the id table and once to dispatch.
        /// </summary>
        public async Task GetClipsTitles<ClipType>(IEnumerable<(long Id, ClipType  clip)> clips, Action<ClipType, IDictionary<string, string>> callback, bool replaceEmptyLanguageTitleByUnd = true)
        {
            // A one-column long table shaped to match the [dbo].[ListOfIds] table type expected by
            // the table-valued parameter.
            DataTable idClips = new DataTable();
            idClips.Columns.Add("Id", typeof(long));
            foreach ((long Id, ClipType clip) clip in clips)
            {
                idClips.Rows.Add(clip.Id);
            }

            // SqlDbType.Structured together with TypeName makes SQL Server receive the whole
            // DataTable as a single table-valued parameter.
            SqlParameter table = new SqlParameter("@clipsIds", SqlDbType.Structured) { Value = idClips, TypeName = "[dbo].[ListOfIds]" };

            // Rows are grouped by clip Id so that each clip's titles are found with one dictionary
            // lookup below.
            var clipsTitles = (await _context.GetClipsTitles.FromSqlRaw("SELECT * FROM [dbo].[GetClipsTitles](@clipsIds)", table).ToListAsync().ConfigureAwait(false)).GroupBy(c => c.Id).ToDictionary(c => c.Key, c => c.ToList());
            foreach ((long Id, ClipType clip) clip in clips)
            {
                if (clipsTitles.TryGetValue(clip.Id, out var titles))
                {
                    // ToDictionary throws ArgumentException if one clip has two rows with the same
                    // LanguageCode.
                    callback(clip.clip, titles.ToDictionary(c => c.LanguageCode, c => c.Title));
                }
            }
        }

        public async Task<SaveResult> SavePlaylistAsync(PlaylistDefinition playlist, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            // Both the save and the deletions are authorized before anything is persisted, so a
            // failed check leaves storage unchanged.
            await CheckAccessToEntityAsync(playlist, Operations.CreateOrUpdate).ConfigureAwait(false);
            await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);
            return await _repositoryProvider.GetRepository(typeof(PlaylistDefinition)).PersistAsync(playlist, resourcesToDelete).ConfigureAwait(false);
        }

        /// <summary>
        /// Looks up player ids for each tag in turn and merges them without duplicates. Example:
        /// tag 1 gives {10, 11} and tag 2 gives {11, 12}, so the result is {10, 11, 12}. An empty
        /// tags list gives an empty result.
        /// </summary>
        public async Task<IEnumerable<long>> GetPlayersUsingTagsAsync(IEnumerable<long> tags)
        {
            List<long> players = new List<long>();
            foreach (var tag in tags)
            {
                players.AddRange(await CommonUtils.GetPlayerIdsUsingResourceAsync(typeof(TagDefinition).FullName, tag, _repositoryProvider).ConfigureAwait(false));

            }
            return players.Distinct().ToList();
        }

        public async Task<Clip> GetClipAsync(long clipId, bool calculateTitles = false)
        {
            await CheckAccessToEntityAsync(new Clip() { Id = clipId }, Operations.Read).ConfigureAwait(false);
            var retrieved = await _repositoryProvider.GetRepository(typeof(Clip)).GetAsync(clipId).ConfigureAwait(false);
            Clip clip = retrieved as Clip;
            // When requested, fills the default English, French and German titles through the same
            // single-query title path used for playlists.
            if (calculateTitles)
            {
                await GetClipsTitles(new List<Clip> { clip }).ConfigureAwait(false);
            }
            return clip;
        }

        public async Task<List<ClipDynamicField>> GetClipDynamicFieldsAsync(long clipId)
        {
            await CheckAccessToEntityAsync(new Clip() { Id = clipId }, Operations.Read).ConfigureAwait(false);
            // Delegates to the unchecked internal loader once Read access on the clip is
            // confirmed.
            return await _GetClipDynamicFieldsAsync(clipId).ConfigureAwait(false);
        }

        public async Task<List<ExternalDataSettings>> GetClipExternalDataSettingsAsync(long clipId)
        {
            await CheckAccessToEntityAsync(new Clip() { Id = clipId }, Operations.Read).ConfigureAwait(false);
            return await _GetClipExternalDataSettingsAsync(clipId).ConfigureAwait(false);
        }

        public async Task<SaveResult> SaveClipAsync(Clip clip, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            await CheckAccessToEntityAsync(clip, Operations.CreateOrUpdate).ConfigureAwait(false);
            await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete);
            return await _repositoryProvider.GetRepository(typeof(Clip)).PersistAsync(clip, resourcesToDelete).ConfigureAwait(false);
        }

        /// <summary>
        /// Persists every clip in one batch and can then delete expired clips from the playlists
        /// touched. A failing access check throws out of the loop before EndBatch is reached.
        /// </summary>
        public async Task<SaveResult> SaveClipsAsync(IEnumerable<Clip> clips, bool removeExpiredClips)
        {
            List<long> playlistIds = new List<long>();
            var repo = _repositoryProvider.GetRepository(typeof(Clip));
            repo.BeginBatch();

            foreach (var clip in clips)
            {
                await CheckAccessToEntityAsync(clip, Operations.CreateOrUpdate).ConfigureAwait(false);
                await repo.PersistAsync(clip).ConfigureAwait(false);
                // Playlist ids are collected only when removal is requested, and each id only
                // once.
                if (removeExpiredClips && !playlistIds.Contains(clip.PlaylistId))
                {
                    playlistIds.Add(clip.PlaylistId);
                }
            }

            
            if (removeExpiredClips)
            {
                // The cutoff is 14 hours before the current UTC time. Example: at 12:00 UTC the
                // cutoff is 22:00 the previous day; a clip whose only date ended at 21:00 then is
                // removed, while one ending at 23:00 is kept.
                var reference = DateTime.UtcNow.AddHours(-14);
                // A clip qualifies only when every one of its dates has an end before the cutoff.
                // All is true over an empty set, so a clip with no date rows also qualifies.
                var clipsOutDated = await _context.PlaylistElements.Where(c => playlistIds.Contains(c.PlaylistId.Value) && c.PlaylistElementDates.All(d => d.EndDate != null && d.EndDate < reference)).Select(c => c.Id).ToListAsync().ConfigureAwait(false);

                foreach (var outDated in clipsOutDated)
                {
                    var c = new Clip { Id = outDated };
                    // Expired clips that the user may not modify are skipped silently instead of
                    // failing the whole save.
                    try
                    {
                        await CheckAccessToEntityAsync(c, Operations.CreateOrUpdate).ConfigureAwait(false);
                    }
                    catch (AuthorizationException)
                    {
                        continue;
                    }
                    // The deletions join the same batch as the saves, so EndBatch returns one
                    // result covering both.
                    await repo.DeleteAsync(c).ConfigureAwait(false);
                }
            }
            return await repo.EndBatch().ConfigureAwait(false);

        }

        public Task<List<DataGroup>> GetDataGroupsByAccountGroup(long accountGroupId)
        {
            // Restricted to data groups of the playlists type.
            return _hierarchyServices.GetDataGroupsByAccountGroup(accountGroupId, DataGroupType.playlists);
        }

        public async Task<SaveResult> SaveDataGroupAsync(DataGroup group, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            await CheckAccessToEntityAsync(group, Operations.CreateOrUpdate).ConfigureAwait(false);
            await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);
            return await _repositoryProvider.GetRepository(typeof(DataGroup)).PersistAsync(group, resourcesToDelete).ConfigureAwait(false);
        }

        public async Task<long> GetAccountGroupOfPlaylistAsync(long playlistId)
        {
            await CheckAccessToEntityAsync(new PlaylistDefinition { Id = playlistId }, Operations.Read).ConfigureAwait(false);
            // FirstOrDefaultAsync yields null both for an unknown playlist and for a playlist
            // without a data group.
            var dataGroupId = await _context.Playlists.Where(p => p.Id == playlistId).Select(p => p.DataGroupId).FirstOrDefaultAsync().ConfigureAwait(false);
            // Returns 0 when the playlist has no data group or its group id is not positive.
            if (dataGroupId != null && dataGroupId > 0)
            {
                var accGroup = await HierarchyUtils.GetAccountGroupForDataGroupAsync(_context, _mapper, dataGroupId.Value).ConfigureAwait(false);
                return accGroup.Id;
            }
            return 0;
        }

        public async Task<DataGroup> GetDataGroup(long groupId)
        {
            var group = await _hierarchyServices.GetDataGroupById(groupId).ConfigureAwait(false);
            // A group of any other type is returned as null rather than exposed through the
            // playlist services.
            return (group.GroupType == DataGroupType.playlists) ? group : null;
        }

        public async Task<IEnumerable<PlaylistDefinition>> GetPlaylistsInGroup(long groupId, bool validateAccess = true)
        {
            // Callers that have already checked access to the group can pass false to skip the
            // check.
            if (validateAccess)
            {
                await CheckAccessToEntityAsync(new DataGroup { Id = groupId }, Operations.Read).ConfigureAwait(false);
            }
            var dict = await _repositoryProvider.GetRepositoryRelated(typeof(DataGroup), typeof(List<PlaylistDefinition>)).GetAsync(groupId).ConfigureAwait(false);
            return dict as IEnumerable<PlaylistDefinition>;
        }

        public async Task<IEnumerable<DataGroup>> GetDataGroupsInDataGroupAsync(long groupId)
        {
            await CheckAccessToEntityAsync(new DataGroup { Id = groupId }, Operations.Read).ConfigureAwait(false);
            // Returns the data groups nested directly under the given group, as provided by the
            // related repository.
            var dict = await _repositoryProvider.GetRepositoryRelated(typeof(DataGroup), typeof(List<DataGroup>)).GetAsync(groupId).ConfigureAwait(false);
            return dict as IEnumerable<DataGroup>;
        }

        public async Task<IEnumerable<Clip>> GetClipsUsingUrlAsync(string url)
        {
            List<Clip> clips = new List<Clip>();
            var repo = _repositoryProvider.GetRepository(typeof(Clip));

            // Matches the URL exactly; Distinct is needed because one clip can have several
            // external data rows with the same URL.
            var clipsWithUrl = await _context.ExternalDataClips.Where(c => c.Url == url).Select(c => c.PlaylistElementId).Distinct().ToListAsync().ConfigureAwait(false);

            foreach (var clipId in clipsWithUrl)
            {
                // Each clip is loaded through the repository; ids that return null are left out of
                // the result.
                var clip = await repo.GetAsync(clipId).ConfigureAwait(false);
                if (clip != null)
                {
                    clips.Add(clip as Clip);
                }

            }
            return clips;

        }

        public async Task<IEnumerable<Clip>> GetPlaylistClipsUsingPlaylistAsync(long playlistId)
        {
            await CheckAccessToEntityAsync(new PlaylistDefinition { Id = playlistId }, Operations.Read).ConfigureAwait(false);
            // Finds clips whose source clip targets this playlist, which are the elements
            // embedding it. The Include loads that navigation so the mapper can fill PlaylistClip.
            var clips = await _context.PlaylistElements.Include(c => c.PlaylistSourceClip).Where(p => p.PlaylistSourceClip.TargetPlaylist == playlistId).Distinct().ToListAsync().ConfigureAwait(false);
            return _mapper.Map<List<PlaylistClip>>(clips);
        }

        public async Task<IEnumerable<Clip>> GetClipsByTemplateDefinitionAsync(long templateId)
        {
            await CheckAccessToEntityAsync(new TemplateDefinition { Id = templateId }, Operations.Read).ConfigureAwait(false);
            // Ids of the clips that use this template, taken from the shared resource usage
            // lookup.
            var clipIds = (await CommonUtils.GetClipIdsUsingResourceAsync(typeof(TemplateDefinition).FullName, templateId, _repositoryProvider).ConfigureAwait(false)).ToList();
            List<Clip> clips = new List<Clip>();
            if (clipIds != null)
            {
                var repo = _repositoryProvider.GetRepository(typeof(Clip));
                foreach (var id in clipIds)
                {
                    // Clips are loaded one repository call at a time, in the order the ids were
                    // returned.
                    clips.Add(await repo.GetAsync(id).ConfigureAwait(false) as Clip);
                }
            }

            return clips;
        }

        public async Task<PlaylistDefinition> GetPlaylistOfAClipAsync(long clipId)
        {
            await CheckAccessToEntityAsync(new Clip() { Id = clipId }, Operations.Read).ConfigureAwait(false);

            // Read access on the clip is the only check; the playlist found is not checked
            // separately.
            return await _GetPlaylistOfAClipAsync(clipId).ConfigureAwait(false);
        }

        internal async Task<List<ClipDynamicField>> _GetClipDynamicFieldsAsync(long clipId)
        {
            // Loads every stored input value for the clip and maps each to a ClipDynamicField; a
            // clip without values gives an empty list.
            var values = await _context.ClipDynamicInputValues.Where(c => c.PlaylistElementId == clipId).ToListAsync().ConfigureAwait(false);
            List<ClipDynamicField> clipDynamicFields = new List<ClipDynamicField>();
            foreach (var value in values)
            {
                clipDynamicFields.Add(_mapper.Map<ClipDynamicField>(value));
            }
            return clipDynamicFields;
        }

        internal async Task<List<ExternalDataSettings>> _GetClipExternalDataSettingsAsync(long clipId)
        {
            // Same pattern as the dynamic fields, for the clip's external data rows.
            var values = await _context.ExternalDataClips.Where(c => c.PlaylistElementId == clipId).ToListAsync().ConfigureAwait(false);
            List<ExternalDataSettings> clipDynamicFields = new List<ExternalDataSettings>();
            foreach (var value in values)
            {
                clipDynamicFields.Add(_mapper.Map<ExternalDataSettings>(value));
            }
            return clipDynamicFields;
        }

        /// <summary>
        /// Throws AuthorizationException carrying the stub playlist, its Id as text and the
        /// operation whenever the requirement for that operation fails.
        /// </summary>
        internal async Task CheckAccessToPlaylist(long playlistId, Operations operation)
        {
            PlaylistDefinition playlist = new PlaylistDefinition { Id = playlistId };
            var result = await _authorizationService.AuthorizeAsync(Identity.User, playlist, GetJalbeNorAuthorizationRequirement(operation)).ConfigureAwait(false);
            if (!result.Succeeded)
            {
                throw new AuthorizationException(playlist, playlistId.ToString(), operation);
            }
        }

        internal async Task<PlaylistDefinition> _GetPlaylistOfAClipAsync(long clipId)
        {
            var playlist = await _context.PlaylistElements.Where(p => p.Id == clipId).Select(p => p.Playlist).FirstOrDefaultAsync().ConfigureAwait(false);
            return _mapper.Map<PlaylistDefinition>(playlist);

        }

        /// <summary>
        /// Both playlists must be readable before the containment search runs.
        /// </summary>
        public async Task<bool> ValidatePlaylistUsePlaylist(long sourcePlaylistId, long childPlaylistId)
        {
            await CheckAccessToEntityAsync(new PlaylistDefinition { Id = sourcePlaylistId }, Operations.Read).ConfigureAwait(false);
            await CheckAccessToEntityAsync(new PlaylistDefinition { Id = childPlaylistId }, Operations.Read).ConfigureAwait(false);
            return await _ValidatePlaylistUsePlaylist(sourcePlaylistId, childPlaylistId).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns true when childPlaylistId is reachable from sourcePlaylistId through
        /// playlist-type elements, searching depth first. Example: A contains B and B contains C;
        /// for (A, C), A's children are {B}, so B is searched, its children {C} match, and true is
        /// returned and stored for B.
        /// </summary>
        internal async Task<bool> _ValidatePlaylistUsePlaylist(long sourcePlaylistId, long childPlaylistId, IDictionary<long, bool> playlistsChecked = null)
        {
            if (playlistsChecked == null)
            {
                playlistsChecked = new Dictionary<long, bool>();
            }
            // playlistsChecked is shared across the recursion; a playlist already searched returns
            // its stored answer instead of being queried again.
            if (playlistsChecked.ContainsKey(sourcePlaylistId))
            {
                return playlistsChecked[sourcePlaylistId];
            }
            // Only elements of the Playlist type can embed another playlist, so others are
            // ignored.
            var playlistChildren = await _context.PlaylistElements.Where(p => p.PlaylistId == sourcePlaylistId && p.Type == (int)PlaylistClipType.Playlist).Select(p => p.PlaylistSourceClip.TargetPlaylist).Distinct().ToListAsync();
            if (playlistChildren.Contains(childPlaylistId))
            {
                return true;
            }
            foreach(var playlistId in playlistChildren)
            {
                var value = await _ValidatePlaylistUsePlaylist(playlistId, childPlaylistId, playlistsChecked).ConfigureAwait(false);
                // Stores each child's answer for reuse; the search stops at the first child that
                // reaches the target.
                playlistsChecked[playlistId] = value;
                if (value)
                {
                    return true;
                }
            }
            return false;
        }

        public async Task<long?> GetTemplateIdForClip(long clipId)
        {
            // Goes through GetClipAsync, so Read access on the clip is also required here.
            var clip = await GetClipAsync(clipId).ConfigureAwait(false);
            if (clip.TemplateId != null)
            {
                return clip.TemplateId;
            }

            if (clip.ClipType == PlaylistClipType.Message)
            {
                // Message clips without their own template take the template of their message
                // collection.
                long messageCollectionId = (clip as MessageClip).MessageCollectionId;
                
                // First throws InvalidOperationException when no collection has this id.
                return _context.MessageCollection.Where(m => m.Id == messageCollectionId).Select(m => m.TemplateId).First();
            }
            return null;
        }

        public async Task<long?> GetColorThemeIdForClip(long clipId)
        {
            var templateId = await GetTemplateIdForClip(clipId).ConfigureAwait(false);
            if (templateId != null)
            {
                // When the template has no theme row, FirstOrDefaultAsync gives the default value,
                // which is not greater than 0, so the result is null. A theme id of 0 is likewise
                // returned as null.
                var colorThemeId = await _context.TemplateColorThemes.Where(t => t.TemplateId == templateId).Select(t => t.ColorThemeId).FirstOrDefaultAsync().ConfigureAwait(false);
                return colorThemeId <= 0 ? null : colorThemeId;
            }
            return null;
        }

        public async Task<DeleteResult> DeleteClipAsync(long clipId)
        {
            await CheckAccessToEntityAsync(new Clip { Id = clipId }, Operations.Delete).ConfigureAwait(false);
            // GetClipAsync checks Read as well, so deletion needs both Delete and Read access.
            var clip = await GetClipAsync(clipId).ConfigureAwait(false);

            var repo = _repositoryProvider.GetRepository(typeof(Clip));

            // Log names are built before the repository deletes the clip, while its title rows can
            // still be queried.
            await PrepareClipsDeletionAsync(new List<long> { clipId }).ConfigureAwait(false);
            
            return await repo.DeleteAsync(clip).ConfigureAwait(false);
        }

        private async Task PrepareClipsDeletionAsync(List<long> clipsToDelete)
        {
            // Without a registered entity type id for Clip, no log names are produced.
            var clipTypeId = await LogsServices.GetEntityTypeId(typeof(Clip).FullName, _context).ConfigureAwait(false);
            if (clipTypeId != null)
            {
                // Each entry pairs the clip id with an (id, name list) tuple; the callback
                // receives that inner tuple and fills its list.
                var clipsNames = clipsToDelete.Select(clipId => (clipId, (clipId, new List<LogsEntityName>()))).ToList();
                await GetClipsTitles(clipsNames, (clip, titles) =>
                {
                    // One deleted-state log name per language title of the clip. Passing false
                    // skips the "und" replacement.
                    clip.Item2.AddRange(titles.Select(t => new LogsEntityName { LanguageCode = t.Key, Name = t.Value, EntityId = clip.Item1, EntityTypeId = clipTypeId.Value, EntityState = EntityState.Deleted }));
                }, false).ConfigureAwait(false);

                // The log names are only added to the context here; nothing in this method saves
                // them.
                _context.AddRange(clipsNames.SelectMany(e => e.Item2.Item2));
            }

        }

        public async Task<DeleteResult> DeletePlaylistAsync(long playlistId, bool forceDelete = false)
        {
            await CheckAccessToEntityAsync(new PlaylistDefinition { Id = playlistId }, Operations.Delete).ConfigureAwait(false);
            // forceDelete first clears what depends on the playlist: its display zone assignments,
            // log names for clips embedding it, and its own elements.
            if (forceDelete)
            {
                var displayPlaylistsZones = await _context.DisplayPlaylistsZones.Where(p => p.PlaylistId == playlistId).ToListAsync().ConfigureAwait(false);
                if (displayPlaylistsZones.Any())
                {
                    _context.RemoveRange(displayPlaylistsZones);
                }
                

                var clipsUsingPlaylist = await _context.PlaylistSourceClips.Where(p => p.TargetPlaylist == playlistId).Select(p => p.PlaylistElementId).ToListAsync().ConfigureAwait(false);
                if (clipsUsingPlaylist.Any())
                {
                    // Only log names are prepared for the embedding clips; this method does not
                    // remove those clips.
                    await PrepareClipsDeletionAsync(clipsUsingPlaylist).ConfigureAwait(false);
                }

                // Stub elements with only an Id let RemoveRange mark each element deleted without
                // loading full rows.
                var listClipsInPlaylist = await _context.PlaylistElements.Where(c => c.PlaylistId == playlistId).Select(c => new PlaylistElement { Id = c.Id }).ToListAsync().ConfigureAwait(false);
                _context.RemoveRange(listClipsInPlaylist);
            }

            // GetPlaylistAsync checks Read access, so both Delete and Read are required, and the
            // deletion goes through the repository.
            var playlist = await GetPlaylistAsync(playlistId).ConfigureAwait(false);
            return await _repositoryProvider.GetRepository(typeof(PlaylistDefinition)).DeleteAsync(playlist).ConfigureAwait(false);
        }

        public async Task<RecurrenceSettings> GetClipRecurrenceAsync(long clipId)
        {
            await CheckAccessToEntityAsync(new Clip { Id = clipId }, Operations.Read).ConfigureAwait(false);
            
            RecurrenceSettings recurrenceSettings = null;
            // Only the first recurrence link is read, with its option included; a clip without one
            // yields null.
            var recurrence = await _context.LinkClipRecurrenceOptions.Include(l => l.RecurrenceOption).Where(l => l.PlaylistElementId == clipId).FirstOrDefaultAsync().ConfigureAwait(false);
            if (recurrence != null)
            {
                recurrenceSettings = _mapper.Map<RecurrenceSettings>(recurrence.RecurrenceOption);
            }
            return recurrenceSettings;
        }

        public async Task<DeleteResult> DeleteClipRecurrenceAsync(long clipId)
        {
            // Removing a recurrence counts as an update of the clip, so Update access is checked
            // rather than Delete.
            await CheckAccessToEntityAsync(new Clip { Id = clipId }, Operations.Update).ConfigureAwait(false);
            DeleteResultTypes deleteResult;
            try
            {
                var recurrence = await _context.LinkClipRecurrenceOptions.Where(l => l.PlaylistElementId == clipId).FirstOrDefaultAsync().ConfigureAwait(false);
                // A clip without a recurrence still reports Deleted.
                if (recurrence != null)
                {
                    recurrence.EntityState = EntityState.Deleted;
                    _context.Remove(recurrence);
                    await _context.SaveChangesAsync().ConfigureAwait(false);
                }
                deleteResult = DeleteResultTypes.Deleted;
            }
            catch (DbUpdateException ex)
            {
                // Only DbUpdateException is turned into a Failed result; any other exception
                // propagates.
                _logger?.LogError(ex, "Failed to delete entity");
                deleteResult = DeleteResultTypes.Failed;
            }
            return new DeleteResult { Identifier = clipId, Result = deleteResult };
        }

        public async Task<DeleteResult> DeleteDirectoryClipFiltersAsync(long clipId)
        {
            await CheckAccessToEntityAsync(new Clip { Id = clipId }, Operations.Update).ConfigureAwait(false);
            DeleteResultTypes deleteResult;
            try
            {
                var dirClipFilters = await _context.DirectoryClipCategoryFilters.Where(l => l.DirectoryClip.PlaylistElementId == clipId).ToListAsync().ConfigureAwait(false);
                // With no filters, nothing is saved and the result is still Deleted.
                if (dirClipFilters != null && dirClipFilters.Count > 0)
                {
                    foreach (var entity in dirClipFilters)
                    {
                        entity.EntityState = EntityState.Deleted;
                        _context.Remove(entity);
                    }
                    await _context.SaveChangesAsync().ConfigureAwait(false);
                }
                deleteResult = DeleteResultTypes.Deleted;
            }
            catch (DbUpdateException ex)
            {
                _logger?.LogError(ex, "Failed to delete entity");
                deleteResult = DeleteResultTypes.Failed;
            }
            return new DeleteResult { Identifier = clipId, Result = deleteResult };
        }

        public async Task<SaveResult> SaveClipDynamicFieldAsync(long clipId, ClipDynamicField clipDynamicField)
        {
            // Adding a dynamic field counts as an update of the clip.
            await CheckAccessToEntityAsync(new Clip { Id = clipId }, Operations.Update).ConfigureAwait(false);
            SaveResultTypes saveResult;
            try
            {
                // A null field saves nothing and still reports Updated.
                if (clipDynamicField != null)
                {
                    // Each call inserts a new value row; existing values for the same input field
                    // are not looked up.
                    _context.ClipDynamicInputValues.Add(new ClipDynamicInputValue
                    {
                        EntityState = EntityState.Added,
                        Id = 0,
                        FileId = clipDynamicField.FileId,
                        InputFieldId = clipDynamicField.DefinitionId,
                        PlaylistElementId = clipId,
                        InputValue = clipDynamicField.Value
                    });

                    await _context.SaveChangesAsync().ConfigureAwait(false);
                }
                saveResult = SaveResultTypes.Updated;
            }
            catch (DbUpdateException ex)
            {
                _logger?.LogError(ex, "Failed to save entity");
                saveResult = SaveResultTypes.Failed;
            }
            return new SaveResult { Identifier = clipId, Result = saveResult };
        }

        /// <summary>
        /// Method to get a PlaylistTags by ID
        /// </summary>
        public async Task<IEnumerable<PlaylistDefinitionTag>> GetPlaylistTagsByIdAsync(long playListId)
        {
            await CheckAccessToEntityAsync(new PlaylistDefinition { Id = playListId }, Operations.Read).ConfigureAwait(false);

            // The related repository keyed by the playlist type and the tag list type returns the
            // playlist's tags.
            var dict = await _repositoryProvider
              .GetRepositoryRelated(typeof(PlaylistDefinition), typeof(List<PlaylistDefinitionTag>)).GetAsync(playListId).ConfigureAwait(false);

            return dict as IEnumerable<PlaylistDefinitionTag>;
        }
        /// <summary>
        /// Method to get a tag by id
        /// </summary>
        public async Task<TagDefinition> GetTagAsync(long tagId)
        {
            await CheckAccessToEntityAsync(new TagDefinition { Id = tagId }, Operations.Read).ConfigureAwait(false);

            return await _repositoryProvider.GetRepository(typeof(TagDefinition)).GetAsync(tagId).ConfigureAwait(false) as TagDefinition;
        }
        /// <summary>
        /// Method to get all the tags 
        /// </summary>
        public async Task<IEnumerable<TagDefinition>> GetAvailableTagsAsync()
        {
            // Readable account groups are taken from the current identity's access graph; an
            // identity with none gets an empty list.
            var groups = Identity.GetAccessGraph().FlatHierarchy.Where(n => n.NodeType == typeof(Calvora.Common.AccountGroup) && n.CanRead).Select(a => (long)a.ObjectId).ToList();
            var tags = await _context.Tags.Where(t => groups.Contains(t.GroupAccountId)).ToListAsync().ConfigureAwait(false);

            return tags.Select(t => _mapper.Map<TagDefinition>(t)).ToList();
        }

        public async Task<SaveResult> SaveTagsAsync(List<TagDefinition> tags)
        {
            // Every tag is checked before any is persisted, so one refused tag stops the whole
            // save.
            await CheckAccessToEntitiesAsync(tags, Operations.CreateOrUpdate).ConfigureAwait(false);

            var repo = _repositoryProvider.GetRepository(typeof(TagDefinition));
            repo.BeginBatch();

            foreach (var tag in tags)
            {
                await repo.PersistAsync(tag).ConfigureAwait(false);
            }
            return await repo.EndBatch().ConfigureAwait(false);
        }

        public async Task DeleteClipsUsingFileAsync(long fileId)
        {
            // Gathers clips that show the file directly and clips whose external data links to it;
            // an id found through both paths is deleted once.
            var clips = await _context.FileClips.Where(f => f.FileId == fileId).Select(f => f.PlaylistElementId).ToListAsync().ConfigureAwait(false);
            var clipsWithData = await _context.ExternalDataClips.Where(f => f.LinkedFileId == fileId).Select(f => f.PlaylistElementId).ToListAsync().ConfigureAwait(false);
            clips.AddRange(clipsWithData);
            var repo = _repositoryProvider.GetRepository(typeof(Clip));
            repo.BeginBatch();
            foreach (var id in clips.Distinct())
            {
                // A MediaClip stub with only the Id is enough for the repository delete, inside
                // one batch.
                await repo.DeleteAsync(new MediaClip {Id = id }).ConfigureAwait(false);
            }
            await repo.EndBatch().ConfigureAwait(false);
        }

        public async Task<long> GetGroupAccountIdOfPlaylistAsync(long playlistId)
        {
            var playlist = await GetPlaylistAsync(playlistId).ConfigureAwait(false);
            // GetPlaylistAsync checks Read access; the account group is then resolved from the
            // playlist's data group.
            var accGroup = await HierarchyUtils.GetAccountGroupForDataGroupAsync(_context, _mapper, playlist.DataGroupId).ConfigureAwait(false);
            return accGroup.Id;
        }

        public async Task<List<Clip>> GetClipReferences(long targetClip)
        {
            // Reference clips whose target is the given clip, each parsed into its typed Clip
            // form.
            var references = await ClipRepository.GetQuery(_context).Where(c => c.ReferenceClip.TargetPlaylistElementId == targetClip).ToListAsync().ConfigureAwait(false);
            return references.Select(t => ClipRepository.ParseClip(t, _mapper)).ToList();
        }

        public async Task DeleteClipReferences(long targetClip)
        {
            var repo = _repositoryProvider.GetRepository(typeof(Clip));
            // The batch is opened before the references are loaded; a failed Delete check throws
            // before EndBatch is reached.
            repo.BeginBatch();
            var references = await GetClipReferences(targetClip).ConfigureAwait(false);
            foreach(var reference in references)
            {
                await CheckAccessToEntityAsync(new Clip { Id = reference.Id }, Operations.Delete).ConfigureAwait(false);
                await repo.DeleteAsync(reference).ConfigureAwait(false);
            }
            await repo.EndBatch().ConfigureAwait(false);
        }

        public async Task<List<Clip>> GetClipReferencesInPlaylistAsync(long clipId, long playlistId)
        {
            // Filters all references to the clip in memory, keeping those in the given playlist.
            return (await GetClipReferences(clipId).ConfigureAwait(false)).Where(c => c.PlaylistId == playlistId).ToList();

        }
    }
}
