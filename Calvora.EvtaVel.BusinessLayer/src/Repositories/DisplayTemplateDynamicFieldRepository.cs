/*
 * Maps a dynamic input value back to the display template that owns it, so the shared
 * BaseJalbeNorRepository logic can find the DisplayTemplateLink parent of a
 * DisplayTemplateDynamicField. The lookup reads PlayerDisplayTemplateDynamicInputValues by id and
 * turns each hit into a type-and-id pair.
 */
using AutoMapper;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Display;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class DisplayTemplateDynamicFieldRepository : BaseJalbeNorRepository<DisplayTemplateDynamicField, PlayerDisplayTemplateDynamicInputValue>
    {
        public DisplayTemplateDynamicFieldRepository(
            IxraNix context,
            IAuthorizationService authorizationService,
            IRepositoryProvider repositoryProvider,
            IMapper mapper,
            IUpdateNotifierService updateNotifierService = null,
            ILogger logger = null
        ) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        {
        }

        /// <summary>
        /// Expects the identifier as a boxed long; otherwise the cast fails. The parent id is taken
        /// from PlayerDisplayTemplateId, and when no row matches the result is an empty list.
        /// </summary>
        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            var type = typeof(DisplayTemplateLink);
            return await _context.PlayerDisplayTemplateDynamicInputValues
                .Where(c => c.Id == (long)identifier)
                .Select(p => new TypeWithIdentifier { EntityType = type, Identifier = p.PlayerDisplayTemplateId })
                .ToListAsync()
                .ConfigureAwait(false);
        }
    }
}
