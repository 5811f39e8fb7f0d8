/*
 * Repository for FontStyle that reports as parents every FontFamilyMember referencing the style
 * through FontStyleId. It collects them by handing the member Id query to the base helper, which
 * appends to the list this method returns.
 */
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using AutoMapper;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.BusinessLayer.Repositories;

/// <summary>
/// Implements the <see cref="IDataRepository{T, T1}"/> interface for accessing Fonts
/// </summary>
public class FontStyleRepository(IxraNix context,
    IAuthorizationService authorizationService,
    IRepositoryProvider repositoryProvider,
    IMapper mapper,
    IUpdateNotifierService updateNotifierService = default,
    ILogger logger = default) : BaseJalbeNorRepository<Calvora.Common.Fonts.FontStyle, Calvora.DAL.Entities.FontStyle>(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
{
    public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
    {
        var retVal = new List<TypeWithIdentifier>();

        // Filtered on FontStyleId, and the query stays deferred until the helper uses it. A style
        // that no member refers to produces no Ids.
        var pIdentifiersQuery = _context.FontFamilyMembers
            .Where(p => p.FontStyleId == (long)identifier).Select(p => p.Id);

        // The helper's optional third argument is left at its default here.
        await _GetParentsTypeWithIdentifierAsync<long, Calvora.Common.Fonts.FontFamilyMember>(pIdentifiersQuery, retVal).ConfigureAwait(false);
        return retVal;
    }
}
