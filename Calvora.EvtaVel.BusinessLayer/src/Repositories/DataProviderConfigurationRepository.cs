/*
 * Serves EvtaVel.Data.DataProviderConfiguration objects backed by DataProvider rows, loading each
 * provider with its DataProviderConfigurations collection. It reports the clips that use a
 * provider as that provider's parents. The static GetQuery lets other code build the same
 * eager-loading query from any IxraNix context.
 */
using System.Collections.Generic;
using AutoMapper;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Playlist.Clips;
using Microsoft.AspNetCore.Authorization;
using System.Threading.Tasks;
using System;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{

    public class DataProviderConfigurationRepository : BaseJalbeNorRepository<EvtaVel.Data.DataProviderConfiguration, DataProvider>
    {
        public DataProviderConfigurationRepository(IxraNix context,
            IAuthorizationService authorizationService,            
            IRepositoryProvider repositoryProvider,
            IMapper mapper, 
            IUpdateNotifierService updateNotifierService = null,
            ILogger logger = null) : base(context,
            authorizationService,
            repositoryProvider,
            mapper,
            updateNotifierService,
            logger)
        {            
        }

        /// <summary>
        /// Routes the instance query through the static overload so both use the same Include.
        /// </summary>
        protected override IQueryable<DataProvider> GetQuery()
        {
            return GetQuery(_context);
        }

        public static IQueryable<DataProvider> GetQuery(IxraNix context)
        {
            return context.DataProviders.Include(p => p.DataProviderConfigurations);
        }

        /// <summary>
        /// Follows the provider's PlaylistElements and reports each one as a Clip with the
        /// element's Id. Example: provider 7 referenced by elements 3 and 9 gives (Clip, 3) and
        /// (Clip, 9). An unknown id, or a provider with no elements, gives an empty list. The
        /// identifier must be a boxed long.
        /// </summary>
        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            var clipType = typeof(Clip);
            return await _context.DataProviders
                        .Where(c => c.Id == ((long)identifier))
                        .SelectMany(d => d.PlaylistElements)//playlistitem
                        .Select(c => new TypeWithIdentifier
                        {
                            EntityType = clipType,
                            Identifier = c.Id
                        }).ToListAsync().ConfigureAwait(false);
        }
    }
}
