/*
 * Repository for the LinkIUserLoginProvider link rows, exposed as EvvavioUserLoginProviderAccount,
 * whose only override finds the owning EvvavioUser. It takes the IUserId of the link row with the
 * given Id and passes that Id query to the base helper, which fills the returned list. An unknown
 * Id gives the helper no Ids.
 */
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Logging;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using AutoMapper;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.BusinessLayer.Repositories;

public class EvvavioUserLoginProviderAccountRepository : BaseJalbeNorRepository<EvvavioUserLoginProviderAccount, LinkIUserLoginProvider>
{
    /// <summary>
    /// This explicit constructor only forwards its arguments to the base, just as the primary
    /// constructors of the sibling repositories do.
    /// </summary>
    public EvvavioUserLoginProviderAccountRepository(IxraNix context, IAuthorizationService authorizationService,
        IRepositoryProvider repositoryProvider, IMapper mapper,
        IUpdateNotifierService updateNotifierService = default,
        ILogger logger = default) : base(context, authorizationService, repositoryProvider, mapper,
        updateNotifierService, logger)
    {
    }

    public async override Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
    {
        var retVal = new List<TypeWithIdentifier>();
        //Check if it has a parent
        var idsQuery = _context.LinkIUserLoginProviders.Where(g => g.Id == (long)identifier).Select(g => g.IUserId);

        await _GetParentsTypeWithIdentifierAsync<long, EvvavioUser>(idsQuery, retVal).ConfigureAwait(false);
        return retVal;
    }
}
