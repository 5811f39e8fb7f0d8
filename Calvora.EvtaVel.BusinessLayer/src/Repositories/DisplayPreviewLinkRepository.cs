/*
 * Resolves display preview links by one of three keys and lists the links of a display. A string
 * longer than five characters is matched on Guid, and a shorter non-empty string on LinkId. Any
 * other identifier falls to the base lookup or, for parents, to the numeric Id. Each link's parent
 * is the DisplayDefinition named by its DisplayId.
 */
using AutoMapper;
using Calvora.Common.DataHandler;
using Calvora.DAL;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Display;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Preview = Calvora.EvtaVel.Display.Preview;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
#pragma warning disable CS0618
    public class DisplayPreviewLinkRepository : BaseJalbeNorRepository<Preview.DisplayPreviewLink, PlayerDisplayPreviewLink>
    {
        public DisplayPreviewLinkRepository(IxraNix context, IAuthorizationService authorizationService
            , IRepositoryProvider repositoryProvider, IMapper mapper
            , IUpdateNotifierService updateNotifierService = null, ILogger logger = null)
            : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        { }

        protected override async Task<PlayerDisplayPreviewLink> _GetDatabaseEntityAsync(object identifier)
        {
            // Example: a 36-character string takes the Guid branch and a four-character string
            // takes the LinkId branch. An empty string or a boxed long reaches the base lookup.
            // Both string branches return null when nothing matches.
            if (identifier is string && (identifier as string).Length > 5 && !string.IsNullOrEmpty(identifier as string))
                return await this._context.PlayerDisplayPreviewLinks
                    .FirstOrDefaultAsync(l => l.Guid == (string)identifier)
                    .ConfigureAwait(false);
            else if (identifier is string && !string.IsNullOrEmpty(identifier as string))
                return await this._context.PlayerDisplayPreviewLinks
                    .Where(l => l.LinkId == (string)identifier)
                    .FirstOrDefaultAsync()
                    .ConfigureAwait(false);
            else
                return await base._GetDatabaseEntityAsync(identifier).ConfigureAwait(false);
        }

        /// <summary>
        /// The projection runs in SQL, so no link entity is loaded. The list holds one entry per
        /// matching link and is empty when none match.
        /// </summary>
        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            var parentType = typeof(DisplayDefinition);
            IQueryable<TypeWithIdentifier> query;
            // Here a non-empty string of up to five characters is matched on LinkId; any
            // other identifier goes to the id branch and must be a boxed long.
            if (identifier is string && (identifier as string).Length > 5)
                query = this._context.PlayerDisplayPreviewLinks
                           .Where(c => c.Guid == (string)identifier)
                           .Select(p => new TypeWithIdentifier() { EntityType = parentType, Identifier = p.DisplayId });
            else if (identifier is string && !string.IsNullOrEmpty(identifier as string))
                query = this._context.PlayerDisplayPreviewLinks
                           .Where(c => c.LinkId == (string)identifier)
                           .Select(p => new TypeWithIdentifier() { EntityType = parentType, Identifier = p.DisplayId });
            else
                query = this._context.PlayerDisplayPreviewLinks
                           .Where(c => c.Id == (long)identifier)
                           .Select(p => new TypeWithIdentifier() { EntityType = parentType, Identifier = p.DisplayId });
            return await query.ToListAsync().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Preview links belonging to one display, keyed by the display's id.
    /// </summary>
    public class DisplayPreviewLinkRelatedRepository : BaseJalbeNorRelatedRepository<DisplayDefinition, List<Preview.DisplayPreviewLink>, Preview.DisplayPreviewLink, PlayerDisplayPreviewLink>
    {
        public DisplayPreviewLinkRelatedRepository(IxraNix context, IAuthorizationService authorizationService
            , IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null)
            : base(context, authorizationService, mapper, updateNotifierService, logger)
        { }

        protected override async Task<IEnumerable<PlayerDisplayPreviewLink>> _GetDatabaseEntitiesAsync(object identifier)
        {
            // No deletion flag is checked, so every link with that DisplayId is returned. The
            // identifier is unboxed as long.
            return await this._context.PlayerDisplayPreviewLinks.Where(f => f.DisplayId == (long)identifier).ToListAsync().ConfigureAwait(false);
        }
    }
}
