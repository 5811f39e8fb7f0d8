/*
 * Reports the display template that owns a web component configuration to the shared
 * BaseJalbeNorRepository logic. It reads the WebComponentConfig row with the given id and returns
 * its DisplayTemplateId, typed as DisplayTemplateLink. The repository is declared over
 * WebFrameComponent and WebComponentConfig.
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
    public class WebComponentConfigRepository : BaseJalbeNorRepository<EvtaVel.Components.WebFrameComponent, WebComponentConfig>
    {
        public WebComponentConfigRepository(
            IxraNix context,
            IAuthorizationService authorizationService,
            IRepositoryProvider repositoryProvider,
            IMapper mapper,
            IUpdateNotifierService updateNotifierService = null,
            ILogger logger = null
        ) :
            base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        { }

        /// <summary>
        /// The identifier has to be a boxed long for the cast to succeed. Each matching row
        /// contributes one parent entry, so a missing id yields an empty list.
        /// </summary>
        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            var type = typeof(DisplayTemplateLink);
            return await _context.WebComponentConfigs
                .Where(c => c.Id == (long)identifier)
                .Select(p => new TypeWithIdentifier { EntityType = type, Identifier = p.DisplayTemplateId })
                .ToListAsync()
                .ConfigureAwait(false); ;
        }
    }
}
