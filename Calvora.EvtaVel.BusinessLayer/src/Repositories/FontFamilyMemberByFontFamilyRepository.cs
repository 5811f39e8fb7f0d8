/*
 * Fetches the FontFamilyMember rows of one font family, matched on FontFamilyId. It serves the
 * BaseJalbeNorRelatedRepository base, which is keyed by the common FontFamily type and returns a
 * list of common FontFamilyMember objects.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Fonts;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class FontFamilyMemberByFontFamilyRepository(IxraNix context,
        IAuthorizationService authorizationService,
        IMapper mapper,
        IUpdateNotifierService updateNotifierService = default,
        ILogger logger = default) : BaseJalbeNorRelatedRepository<Calvora.Common.Fonts.FontFamily, List<Calvora.Common.Fonts.FontFamilyMember>, Calvora.Common.Fonts.FontFamilyMember, DAL.Entities.FontFamilyMember>(context, authorizationService, mapper, updateNotifierService, logger)
    {
        protected async override Task<IEnumerable<DAL.Entities.FontFamilyMember>> _GetDatabaseEntitiesAsync(object identifier)
        {
            // identifier must be a boxed long for the unboxing cast to work, and a family with no
            // members gives an empty list.
            return await _context.FontFamilyMembers.Where(f => f.FontFamilyId == (long)identifier).ToListAsync().ConfigureAwait(false);
        }
    }
}
