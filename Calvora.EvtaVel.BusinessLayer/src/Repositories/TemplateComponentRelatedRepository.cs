/*
 * Supplies the component rows of one template, found by template id, to the related-repository
 * base class, which works with lists of TemplateComponent. Only the database load is overridden,
 * and the constructor passes its dependencies on unchanged.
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

public class TemplateComponentRelatedRepository : BaseJalbeNorRelatedRepository<TemplateDefinition, List<EvtaVel.Template.TemplateComponent>, EvtaVel.Template.TemplateComponent, Calvora.DAL.Entities.TemplateComponent>
{

    public TemplateComponentRelatedRepository(IxraNix context, IAuthorizationService authorizationService, IMapper mapper, IUpdateNotifierService updateNotifierService = null, Microsoft.Extensions.Logging.ILogger logger = null) : base(context, authorizationService, mapper, updateNotifierService, logger)
    {

    }
    protected override async Task<IEnumerable<Calvora.DAL.Entities.TemplateComponent>> _GetDatabaseEntitiesAsync(object identifier)
    {

        // This loads the rows in one query without includes. If no rows match, the list is empty,
        // and a non-long identifier throws when it is unboxed.
        return await _context.TemplateComponents.Where(f => f.TemplateId == (long)identifier).ToListAsync().ConfigureAwait(false);

    }
}
