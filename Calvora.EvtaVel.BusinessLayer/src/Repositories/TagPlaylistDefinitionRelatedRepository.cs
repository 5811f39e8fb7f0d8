/*
 * Loads the tag link rows attached to one playlist, so the base related-repository class can
 * return them as PlaylistDefinitionTag models under that playlist.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Calvora.DAL.Entities;
using tagDefinition = Calvora.EvtaVel.Playlist.Tag.TagDefinition;
using PlaylistModel = Calvora.EvtaVel.Playlist.PlaylistDefinition;
using tagPlaylistModel = Calvora.EvtaVel.Playlist.Tag.PlaylistDefinitionTag;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class TagPlaylistDefinitionRelatedRepository : BaseJalbeNorRelatedRepository<PlaylistModel, List<tagPlaylistModel>, tagPlaylistModel, PlaylistTag>
    {
        public TagPlaylistDefinitionRelatedRepository(IxraNix context,
            IAuthorizationService authorizationService,
            IMapper mapper,
            Common.IUpdateNotifierService updateNotifierService = null,
            ILogger logger = null) : base(context, authorizationService, mapper, updateNotifierService, logger) { }

        protected override async Task<IEnumerable<PlaylistTag>> _GetDatabaseEntitiesAsync(object identifier)
        {
            // Filters the link table on PlaylistId, so a playlist without tags gives an empty
            // list. The identifier must be a boxed long. This query adds no Include of Tag, unlike
            // TagPlaylistDefinitionRepository.GetQuery.
            return await _context.TagPlaylists.Where(f => f.PlaylistId == (long)identifier).ToListAsync().ConfigureAwait(false);
        }
    }
}
