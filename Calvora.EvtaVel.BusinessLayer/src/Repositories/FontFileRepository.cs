/*
 * Reports which font family members use a font file: the identifier is the file's id, and every
 * member whose FontFileId matches is recorded as a FontFamilyMember parent. Those members then
 * lead to their family through FontFamilyMemberRepository.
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
    public class FontFileRepository : BaseJalbeNorRepository<Calvora.Common.Fonts.FontFile, DAL.Entities.FontFile>
    {
        public FontFileRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null)
            : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        {
        }

       

        public async override Task<IList<Calvora.Common.DataHandler.TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            var parents = new List<Calvora.Common.DataHandler.TypeWithIdentifier>();

            // One font file can serve several members, so this query can select several ids; a
            // file used by no member adds nothing.
            var membersQuery = _context.FontFamilyMembers.Where(p => p.FontFileId == (long)identifier).Select(p =>p.Id);
            await this._GetParentsTypeWithIdentifierAsync<long, Calvora.Common.Fonts.FontFamilyMember>(membersQuery, parents, true).ConfigureAwait(false);

            return parents;
        }

    }
}
