/*
 * Service for reading entity update records. It checks the caller's rights before any data is
 * read.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.BusinessLayer.Util;
using Microsoft.AspNetCore.Authorization;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EntityUpdate = Calvora.Common.EntityUpdate;

namespace Calvora.EvtaVel.BusinessLayer.SecurityAdmin
{
    public class SecurityAdminServices : EvvavioBaseServices
    {
        #region ctor
        /// <summary>
        /// Forwards its dependencies to the base service, with null for two base parameters.
        /// </summary>
        public SecurityAdminServices
            (IxraNix context
            , IAuthorizationService authorizationService
            , Calvora.Common.DataHandler.IRepositoryProvider repositoryProvider
            , IMapper mapper)
            : base(context, authorizationService, mapper, null, null, repositoryProvider)
        {
        }
        #endregion
        #region updates
        /// <summary>
        /// EditContent access is checked for each account group in turn, before the query runs. An
        /// empty list means no check at all.
        /// </summary>
        public async Task<IEnumerable<EntityUpdate>> GetEntityUpdates(DateTime from, DateTime to, string filter, IEnumerable<long> accountGroups)
        {
            foreach (var accountGroup in accountGroups)
            {
                await CheckAccessToAccountGroup(accountGroup, Operations.EditContent).ConfigureAwait(false);
            }

            return await CommonUtils.GetEntityUpdates(_context, _mapper, accountGroups, from, to, filter).ConfigureAwait(false);
        }
        /// <summary>
        /// Read access is checked on a stub that carries only the id. The loaded entity is returned
        /// through an as cast, so a result of another type comes back as null.
        /// </summary>
        public async Task<EntityUpdate> GetEntityUpdateById(long id)
        {
            await this.CheckAccessToEntityAsync(new EntityUpdate() { Id = id }, Operations.Read).ConfigureAwait(false);

            return await _repositoryProvider.GetRepository(typeof(EntityUpdate)).GetAsync(id, default).ConfigureAwait(false) as EntityUpdate;
        }
        #endregion
    }
}
