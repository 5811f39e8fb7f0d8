/*
 * Holds BrightSign configuration for a display definition, pairing the
 * DisplayDefinitionBrightSignConfigurations model with the PlayerDisplayBrightSignConfigurations
 * entity. It keeps the base class's row lookup. Its only override reports the parent, and it
 * treats the identifier as a PlayerDisplay Id, so the configuration shares its key with the
 * display it belongs to.
 */
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Extensions;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Display;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class DisplayDefinitionBrightSignConfigurationsRepository : BaseJalbeNorRepository<DisplayDefinitionBrightSignConfigurations, PlayerDisplayBrightSignConfigurations>
    {
        #region Constructor

        public DisplayDefinitionBrightSignConfigurationsRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        {
        }

        #endregion

        #region Actions

        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            var displayDefinitionType = typeof(DisplayDefinition);

            // The returned Identifier equals the input when a PlayerDisplay with that Id exists,
            // and the list is empty otherwise. The identifier must unbox to long.
            return await _context.PlayerDisplay
                .Where(c => c.Id == (long)identifier)
                .Select(p => new TypeWithIdentifier()
                {
                    EntityType = displayDefinitionType,
                    Identifier = p.Id
                })
                .ToListAsync()
                .ConfigureAwait(false);
        }

        #endregion
    }
}
