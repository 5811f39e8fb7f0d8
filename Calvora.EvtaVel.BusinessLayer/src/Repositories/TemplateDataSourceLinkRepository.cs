/*
 * Repository for links between a template and a data source, built on the generic base repository.
 * Its one override finds the template a given link belongs to. It selects the link row's
 * TemplateId and hands that query to the base helper under the TemplateDefinition type.
 */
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
    public class TemplateDataSourceLinkRepository : BaseJalbeNorRepository<TemplateDataSourceLink, DAL.Entities.TemplateDatasourceLink>
    {
        public TemplateDataSourceLinkRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, Microsoft.Extensions.Logging.ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        {

        }

        /// <summary>
        /// The identifier must be a boxed long, because it is unboxed to long. The query is only
        /// composed here and runs inside the base helper. An Id with no link row yields no parent.
        /// </summary>
        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(Object identifier)
        {
            List<TypeWithIdentifier> results = new List<TypeWithIdentifier>();

            //Como es una relación en la que el lado 1 es el TemplateDAtasource tendríamso que mirar los templates que tienen ese datasource asociado
            var data = _context.TemplateDatasourceLink.Where(p => p.Id == (long)identifier).Select(p => p.TemplateId);

            await _GetParentsTypeWithIdentifierAsync<long, Template.TemplateDefinition>(data, results, false).ConfigureAwait(false);

            return results;
        }
    }
}
