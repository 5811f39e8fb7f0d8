/*
 * Lists the tags owned by one account group. The base related-repository class passes the group
 * identifier to _GetDatabaseEntitiesAsync, which returns every Tag whose GroupAccountId matches,
 * loaded with ToListAsync.
 */
using Calvora.DAL.Entities;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using TagModel = Calvora.EvtaVel.Playlist.Tag.TagDefinition;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class TagsByAccountGroupRepositoryRelatedRepository : BaseJalbeNorRelatedRepository<Calvora.Common.AccountGroup, List<TagModel>, TagModel, Tag>
    {
        public TagsByAccountGroupRepositoryRelatedRepository(IxraNix context,
            IAuthorizationService authorizationService,
            IMapper mapper,
            Common.IUpdateNotifierService updateNotifierService = null,
            ILogger logger = null) : base(context, authorizationService, mapper, updateNotifierService, logger) { }

        protected override async Task<IEnumerable<Tag>> _GetDatabaseEntitiesAsync(object identifier)
        {
            // The identifier must be a boxed long; a group with no tags gives an empty list.
            return await _context.Tags.Where(f => f.GroupAccountId == (long)identifier).ToListAsync().ConfigureAwait(false);
        }
    }
}
