/*
 * Repository for LoginProvider that gives the base class its object permission type. It resolves a
 * provider's parent to the AccountGroup named in its GroupAccountId. The Id query goes unexecuted
 * to the base helper, which appends to the list this method returns.
 */
using Calvora.Common.DataHandler;
using Calvora.Common.Logging;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using AutoMapper;
using Microsoft.Extensions.Logging;
using Calvora.Common;

namespace Calvora.EvtaVel.BusinessLayer.Repositories;

/// <summary>
/// Implements the <see cref="IDataRepository{T,T1}"/> interface for accessing LoginProvider
/// </summary>
public class LoginProviderRepository(IxraNix context, IAuthorizationService authorizationService,
    IRepositoryProvider repositoryProvider,
    IMapper mapper,
    IUpdateNotifierService updateNotifierService = default,
    ILogger logger = default) : BaseJalbeNorRepository<Calvora.Common.LoginProvider, Calvora.DAL.Entities.LoginProvider>(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
{
    /// <summary>
    /// Overridden so that the base class sees LOGINPROVIDER as this repository's ObjectShareType.
    /// </summary>
    protected override ObjectPermissionsObjectType ObjectShareType
    {
        get
        {
            return ObjectPermissionsObjectType.LOGINPROVIDER;
        }
    }

    public async override Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
    {
        var retVal = new List<TypeWithIdentifier>();
        //Check if it belongs to a group
        var idsQuery = _context.LoginProviders.Where(g => g.Id == (long)identifier).Select(g => g.GroupAccountId);

        // An unknown provider Id gives the helper no group Ids. For provider 5 in group 2, the
        // query yields 2.
        await _GetParentsTypeWithIdentifierAsync<long, AccountGroup>(idsQuery, retVal).ConfigureAwait(false);

        return retVal;
    }
}
