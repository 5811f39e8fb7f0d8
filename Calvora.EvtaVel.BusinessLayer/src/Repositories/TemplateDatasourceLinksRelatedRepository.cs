/*
 * Supplies the data source link rows of one template, found by template id, to the
 * related-repository base class, which works with lists of TemplateDataSourceLink. Only the
 * database load is overridden, and the constructor forwards every dependency to the base.
 */
using AutoMapper;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Template;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Repositories;

public class TemplateDatasourceLinksRelatedRepository : BaseJalbeNorRelatedRepository<TemplateDefinition, List<TemplateDataSourceLink>, TemplateDataSourceLink, Calvora.DAL.Entities.TemplateDatasourceLink>
{
    public TemplateDatasourceLinksRelatedRepository(IxraNix context, IAuthorizationService authorizationService, IMapper mapper, IUpdateNotifierService updateNotifierService = null, Microsoft.Extensions.Logging.ILogger logger = null) : base(context, authorizationService, mapper, updateNotifierService, logger)
    {

    }
    protected override async Task<IEnumerable<Calvora.DAL.Entities.TemplateDatasourceLink>> _GetDatabaseEntitiesAsync(object identifier)
    {

        // The rows are read without includes, so any data related to a link is not loaded here.
        // The identifier must be a boxed long.
        return await _context.TemplateDatasourceLink.Where(f => f.TemplateId == (long)identifier).ToListAsync().ConfigureAwait(false);

    }
}
