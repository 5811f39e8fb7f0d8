/*
 * Repository for font families that declares the object-permission type used for sharing them and
 * reports a family's parent as its owning account group. A family with no GroupAccountId yields no
 * parents. This is the top of the font chain, above FontFamilyMemberRepository and
 * FontFileRepository.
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
    public class FontFamilyRepository : BaseJalbeNorRepository<Calvora.Common.Fonts.FontFamily, DAL.Entities.FontFamily>
    {
        /// <summary>
        /// Overrides the base class's sharing type, so permission records for font families are
        /// stored and checked under FONTFAMILY.
        /// </summary>
        protected override ObjectPermissionsObjectType ObjectShareType
        {
            get { return ObjectPermissionsObjectType.FONTFAMILY; }
        }
       
        public FontFamilyRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null)
            : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        {
        }

      
        public async override Task<IList<Calvora.Common.DataHandler.TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            var parents = new List<Calvora.Common.DataHandler.TypeWithIdentifier>();

            // The null check comes before the cast to long, so the cast never sees a missing
            // account group; the identifier itself must be a boxed long.
            var dataGroupsQuery = _context.FontFamilies.Where(p => p.Id == (long)identifier&&p.GroupAccountId!=null).Select(p => (long)p.GroupAccountId);
            await this._GetParentsTypeWithIdentifierAsync<long, Calvora.Common.AccountGroup>(dataGroupsQuery, parents, true).ConfigureAwait(false);

            return parents;
        }

    }
}
