/*
 * Finds the parent objects of one template input field that is exposed as a dynamic field
 * definition. Each step builds an id query that has not yet run and hands it to the base helper
 * with a target type and a flag. The helper adds its results to one shared list, so the order of
 * the four calls is the order of the parents. The owning template is passed with true, and the
 * three input-value tables are passed with false.
 */
using AutoMapper;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Template;
using Calvora.EvtaVel.Utils;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Repositories;

public class DynamicFieldDefinitionRepository : BaseJalbeNorRepository<EvtaVel.Template.DynamicFieldDefinition, TemplateInputField>
{

    public DynamicFieldDefinitionRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, Microsoft.Extensions.Logging.ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
    {

    }


    public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
    {
        var list = new List<TypeWithIdentifier>();
        // The query runs inside the helper, not here. Identifier must be a boxed long for the
        // unbox to succeed.
        IQueryable<long> templateIdQuery = _context.TemplateInputFields.Where(p => p.Id == (long)identifier).Select(p => p.TemplateId);
        await _GetParentsTypeWithIdentifierAsync<long, TemplateDefinition>(templateIdQuery, list, true).ConfigureAwait(false);
        IQueryable<long> dataSourceIdQuery = _context.ClipDynamicInputValues.Where(p => p.InputFieldId == (long)identifier).Select(p => p.Id);
        await _GetParentsTypeWithIdentifierAsync<long, TemplateDataSourceLink>(dataSourceIdQuery, list, false).ConfigureAwait(false);
        IQueryable<long> jobConfigIdQuery = _context.MessageInputValues.Where(p => p.InputFieldId == (long)identifier).Select(p => p.Id);
        await _GetParentsTypeWithIdentifierAsync<long, TemplateDataSourceLink>(jobConfigIdQuery, list, false).ConfigureAwait(false);
        IQueryable<long> playerDisplayTemplateIdQuery = _context.PlayerDisplayTemplateDynamicInputValues.Where(f => f.InputFieldId == (long)identifier).Select(f => f.Id);
        await _GetParentsTypeWithIdentifierAsync<long, TemplateDataSourceLink>(playerDisplayTemplateIdQuery, list, false).ConfigureAwait(false);
        // All four calls fill this one list, which is created before any of them run.
        return list;

    }

}
