using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Calvora.Common.DataHandler;
using Microsoft.Extensions.Logging;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using AutoMapper;
using System.Collections.Generic;
using Calvora.EvtaVel.Template;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    /// <summary>
    /// Repository for template components.
    /// </summary>
    public class TemplateComponentRepository : BaseJalbeNorRepository<Template.TemplateComponent, DAL.Entities.TemplateComponent>
    {
        public TemplateComponentRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, Microsoft.Extensions.Logging.ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        {

        }

        /// <summary>
        /// Treats the identifier as a component id, which must be a boxed long. It reports the
        /// TemplateId of the matching component, typed as TemplateDefinition, and returns an
        /// empty list when none match.
        /// </summary>
        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(Object identifier)
        {
            List<TypeWithIdentifier> results = new List<TypeWithIdentifier>();

            var data = _context.TemplateComponents.Where(p => p.Id == (long)identifier).Select(p => p.TemplateId);

            await _GetParentsTypeWithIdentifierAsync<long, Template.TemplateDefinition>(data, results, true).ConfigureAwait(false);

            return results;
        }
    }
}
