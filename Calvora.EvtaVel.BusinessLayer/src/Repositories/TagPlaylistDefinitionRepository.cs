/*
 * Repository for single tag-to-playlist link rows. It reports no parents and loads link rows
 * together with their Tag through GetQuery, which is also public and static for callers that hold
 * only a context.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calvora.Common.DataHandler;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using Tag = Calvora.DAL.Entities.Tag;
using IxraNix = Calvora.DAL.Entities.IxraNix;
using Microsoft.EntityFrameworkCore;
using PlaylistTag = Calvora.DAL.Entities.PlaylistTag;
using tagPlaylistModel = Calvora.EvtaVel.Playlist.Tag.PlaylistDefinitionTag;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class TagPlaylistDefinitionRepository : BaseJalbeNorRepository<tagPlaylistModel, PlaylistTag>
    {
        public TagPlaylistDefinitionRepository(IxraNix context,
            IAuthorizationService authorizationService,
            IRepositoryProvider repositoryProvider,
            IMapper mapper,
            Common.IUpdateNotifierService updateNotifierService = null,
            ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger) { }

        /// <summary>
        /// Finishes synchronously with an empty list and never touches the database, whatever the
        /// identifier, so no parent is ever reported for a link row.
        /// </summary>
        public override Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            var result = new List<TypeWithIdentifier>();
            return Task.FromResult((IList<TypeWithIdentifier>)result);
        }

        protected override IQueryable<PlaylistTag> GetQuery() => GetQuery(_context);

        public static IQueryable<PlaylistTag> GetQuery(IxraNix context)
        {
            return context.TagPlaylists.Include(t => t.Tag);
        }
    }
}
