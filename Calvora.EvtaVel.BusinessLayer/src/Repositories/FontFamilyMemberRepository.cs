/*
 * Reports a font family member's parent: the identifier is the member's id, the query selects that
 * member's FontFamilyId, and the helper records it as a FontFamily parent. Together with
 * FontFileRepository and FontFamilyRepository this forms a chain from font file to member, from
 * member to family, and from family to account group.
 */
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Utils;
using System.Collections;
using Microsoft.AspNetCore.Authorization;
using AutoMapper;

using Microsoft.EntityFrameworkCore;
using Calvora.Common.Fonts;
using Microsoft.Extensions.Logging;
using System.Linq.Expressions;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class FontFamilyMemberRepository : BaseJalbeNorRepository<Calvora.Common.Fonts.FontFamilyMember, DAL.Entities.FontFamilyMember>
    {
        public FontFamilyMemberRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null)
            : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        {
        }

       

        public async override Task<IList<Calvora.Common.DataHandler.TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            var parents = new List<Calvora.Common.DataHandler.TypeWithIdentifier>();

            // The identifier must be a boxed long; if no member has this id, the query selects
            // nothing.
            var fontFamilyQuery = _context.FontFamilyMembers.Where(p => p.Id == (long)identifier).Select(p =>p.FontFamilyId);
            // As in the other font repositories, this single lookup passes true as the helper's
            // third argument.
            await this._GetParentsTypeWithIdentifierAsync<long, Calvora.Common.Fonts.FontFamily>(fontFamilyQuery, parents, true).ConfigureAwait(false);

            return parents;
        }

    }
}
