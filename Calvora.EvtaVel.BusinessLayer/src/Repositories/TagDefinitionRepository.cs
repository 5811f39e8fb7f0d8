/*
 * Repository for tag definitions whose parent lookup reports both the playlists that use a tag and
 * the account group that owns it. Playlist entries are requested first, then the account group,
 * into one shared result list.
 */
using Calvora.DAL.Entities;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calvora.Common.DataHandler;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using TagModel = Calvora.EvtaVel.Playlist.Tag.TagDefinition;
using PlaylistDefinition = Calvora.EvtaVel.Playlist.PlaylistDefinition;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class TagDefinitionRepository : BaseJalbeNorRepository<TagModel, Tag>
    {
        public TagDefinitionRepository(IxraNix context,
            IAuthorizationService authorizationService,
            IRepositoryProvider repositoryProvider,
            IMapper mapper,
            Common.IUpdateNotifierService updateNotifierService = null,
            ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger) { }

        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            var result = new List<TypeWithIdentifier>();
            // Each PlaylistTag link row with this tag id gives one playlist id, and a tag on no
            // playlist contributes no ids here. The identifier must be a boxed long for the casts.
            var playlistIds = _context.TagPlaylists.Where(p => p.TagId == (long)identifier).Select(p => p.PlaylistId);

            await _GetParentsTypeWithIdentifierAsync<long, PlaylistDefinition>(playlistIds, result, false).ConfigureAwait(false);

            // The tag's own GroupAccountId is reported as its AccountGroup parent.
            var accountGroupIds = _context.Tags.Where(t => t.Id == (long)identifier).Select(t => t.GroupAccountId);
            await _GetParentsTypeWithIdentifierAsync<long, Calvora.Common.AccountGroup>(accountGroupIds, result, true).ConfigureAwait(false);
            return result;
        }
    }
}
