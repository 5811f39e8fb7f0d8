/*
 * Supplies the template data sources of one account group to the related-repository base class. It
 * starts from TemplateDataSourceRepository.GetQuery, so any include or filter in that query also
 * applies here, and it only adds a GroupAccountId filter.
 */
using AutoMapper;
using Calvora.Common;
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


public class TemplateDataSourcesByAccountGroupRepository : BaseJalbeNorRelatedRepository<AccountGroup, List<TemplateDataSource>, TemplateDataSource, Calvora.DAL.Entities.TemplateDatasource>
{
    public TemplateDataSourcesByAccountGroupRepository(IxraNix context, IAuthorizationService authorizationService, IMapper mapper, IUpdateNotifierService updateNotifierService = null, Microsoft.Extensions.Logging.ILogger logger = null) : base(context, authorizationService, mapper, updateNotifierService, logger)
    {

    }
    protected override async Task<IEnumerable<Calvora.DAL.Entities.TemplateDatasource>> _GetDatabaseEntitiesAsync(object identifier)
    {

        // The identifier is unboxed as long and compared with GroupAccountId, and all matching
        // rows are loaded in one call.
        return await TemplateDataSourceRepository.GetQuery(_context).Where(f => f.GroupAccountId == (long)identifier).ToListAsync().ConfigureAwait(false);

    }
}
