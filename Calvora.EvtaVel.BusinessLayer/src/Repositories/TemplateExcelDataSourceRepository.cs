/*
 * Exposes TemplateDatasource rows as TemplateExcelDataSource objects through the base repository
 * and overrides only the parent lookup. That lookup goes to the static
 * TemplateDataSourceRepository.GetParentsTypeWithIdentifierAsync, so parents are resolved the same
 * way in both repositories and a change there affects both.
 */
using AutoMapper;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Template;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Repositories;

public class TemplateExcelDataSourceRepository : BaseJalbeNorRepository<EvtaVel.Template.TemplateExcelDataSource, TemplateDatasource>
{
    public TemplateExcelDataSourceRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, Microsoft.Extensions.Logging.ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
    {

    }


    public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
    {
        // The context is passed in because the method being called is static and has none of its
        // own.
        return await TemplateDataSourceRepository.GetParentsTypeWithIdentifierAsync(_context, identifier).ConfigureAwait(false);
    }

}
