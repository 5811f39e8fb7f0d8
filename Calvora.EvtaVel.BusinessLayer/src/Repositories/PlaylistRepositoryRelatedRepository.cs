/*
 * Two related repositories that load child collections for a parent: the playlists of a data group
 * and the clips of a playlist. Each overrides _GetDatabaseEntitiesAsync with a filtered query. The
 * clip variant also overrides _GetAsync, because it builds each clip model with
 * ClipRepository.ParseClip.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Calvora.DAL;
using Calvora.DAL.Entities;
using PlaylistModel = Calvora.EvtaVel.Playlist.PlaylistDefinition;
using Calvora.Common;
using DataGroup = Calvora.Common.DataGroup;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class DataGroupPlaylistRepositoryRelatedRepository : BaseJalbeNorRelatedRepository<DataGroup, List<PlaylistModel>, PlaylistModel, Calvora.DAL.Entities.Playlist>
    {
        public DataGroupPlaylistRepositoryRelatedRepository(IxraNix context,
            IAuthorizationService authorizationService,
            IMapper mapper,
            Common.IUpdateNotifierService updateNotifierService = null,
            ILogger logger = null) : base(context, authorizationService, mapper, updateNotifierService, logger) { }

        protected override async Task<IEnumerable<Calvora.DAL.Entities.Playlist>> _GetDatabaseEntitiesAsync(object identifier)
        {
            // Playlists with no data group never match, since a null DataGroupId equals no id.
            return await _context.Playlists.Where(f => f.DataGroupId == (long)identifier).ToListAsync().ConfigureAwait(false);
        }
    }

    public class PlaylistClipsRelatedRepository : BaseJalbeNorRelatedRepository<PlaylistModel, List<Calvora.EvtaVel.Playlist.Clips.Clip>, Calvora.EvtaVel.Playlist.Clips.Clip>
    {
        public PlaylistClipsRelatedRepository(IxraNix context,
            IAuthorizationService authorizationService,
            IMapper mapper,
            Common.IUpdateNotifierService updateNotifierService = null,
            ILogger logger = null) : base(context, authorizationService, mapper, updateNotifierService, logger) { }

        /// <summary>
        /// Loads the elements, then converts each in turn. An element that is not a PlaylistElement
        /// reaches ParseClip as null through the as cast, and any element for which ParseClip
        /// returns null is left out. Clips keep the Position order of the query.
        /// </summary>
        protected override async Task<IEnumerable<Calvora.Common.IBaseEntity>> _GetAsync(object identifier, System.Threading.CancellationToken cancellationToken = default)
        {
            var result = new List<Calvora.EvtaVel.Playlist.Clips.Clip>();
            var data = await _GetDatabaseEntitiesAsync(identifier).ConfigureAwait(false);
            foreach (var item in data)
            {
                var parsed = Repositories.ClipRepository.ParseClip(item as Calvora.DAL.Entities.PlaylistElement, _mapper);
                if (parsed != null)
                {
                    result.Add(parsed);
                }
            }
            return result;
        }

        protected override async Task<IEnumerable<NorleTroEntity>> _GetDatabaseEntitiesAsync(object identifier)
        {
            // Starts from ClipRepository.GetQuery, so elements carry whatever that query includes,
            // and sorts by Position ascending; the filter placed after OrderBy still narrows the
            // whole set.
            return await Repositories.ClipRepository.GetQuery(_context)
                .OrderBy(pe => pe.Position)
                .Where(pz => pz.PlaylistId == (long)identifier)
                .ToListAsync().ConfigureAwait(false);
        }
    }
}
