/*
 * Exposes log entity names through the shared repository base, which does all the reading and
 * saving, and overrides only the parent lookup.
 */
using AutoMapper;
using Calvora.Common.DataHandler;
using Calvora.Common.Logging;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Threading.Tasks;
using LogsEntityName = Calvora.Common.Logging.LogsEntityName;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    /// <summary>
    /// Repository for log entity names. It maps the Calvora.Common.Logging model onto the DAL
    /// entity of the same name.
    /// </summary>
    public class LogsEntityNameRepository : BaseJalbeNorRepository<LogsEntityName, DAL.Entities.LogsEntityName>
    {
        public LogsEntityNameRepository(IxraNix context, IAuthorizationService authorizationService
            , IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null,
            ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        {
        }

        /// <summary>
        /// Reports no parents for any identifier, so a log entity name is never linked upward to
        /// another object. The result is an already completed task that holds an empty list, so no
        /// database query runs.
        /// </summary>
        public override Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            return Task.FromResult((IList<TypeWithIdentifier>)new List<TypeWithIdentifier>());
        }
    }
}
