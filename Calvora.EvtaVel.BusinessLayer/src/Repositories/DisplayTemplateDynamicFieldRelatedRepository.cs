/*
 * Loads the dynamic input values stored for one display template link. It is a related repository
 * whose parent model is DisplayTemplateLink and whose model side is a list of
 * DisplayTemplateDynamicField built from PlayerDisplayTemplateDynamicInputValue rows. Only the
 * database fetch is overridden.
 */
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Calvora.Common;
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
    public class DisplayTemplateDynamicFieldRelatedRepository : BaseJalbeNorRelatedRepository<DisplayTemplateLink, List<DisplayTemplateDynamicField>, DisplayTemplateDynamicField, PlayerDisplayTemplateDynamicInputValue>
    {
        #region Constructor

        public DisplayTemplateDynamicFieldRelatedRepository(IxraNix context, IAuthorizationService authorizationService, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, mapper, updateNotifierService, logger)
        {
        }

        #endregion

        #region Actions

        protected override async Task<IEnumerable<PlayerDisplayTemplateDynamicInputValue>> _GetDatabaseEntitiesAsync(object identifier)
        {
            // Every input value row whose PlayerDisplayTemplateId equals the identifier is
            // returned, possibly none. The identifier is a template link id and must unbox to
            // long.
            return await _context.PlayerDisplayTemplateDynamicInputValues
                .Where(f => f.PlayerDisplayTemplateId == (long)identifier)
                .ToListAsync()
                .ConfigureAwait(false);
        }

        #endregion
    }
}
