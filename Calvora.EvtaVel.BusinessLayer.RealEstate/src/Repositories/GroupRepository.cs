/*
 * Repository for groups, built on the shared base repository with the same constructor arguments
 * passed through. Its one override finds the players linked to a group through the player-group
 * join rows and returns each as the PlayerDefinition type paired with that player's id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Calvora.DAL.RealEstate.Entities;
using Calvora.Common.DataHandler;
using RealEstateContext = Calvora.DAL.RealEstate.Entities.SyneRioDataContext;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.BusinessLayer.Repositories;
using Calvora.EvtaVel.Products.Player;

namespace Calvora.EvtaVel.BusinessLayer.RealEstate.Repositories
{
    public class GroupRepository : BaseDataRepository<RealEstateContext, Calvora.EvtaVel.Data.RealEstate.Group, Groupes>
    {
        public GroupRepository(RealEstateContext context, IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, repositoryProvider, mapper, updateNotifierService, logger)
        {
        }

        public async override Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            Type type = typeof(PlayerDefinition);
            // Casting the identifier requires a boxed long. If group 4 has join rows for players
            // 11 and 12, the result is two PlayerDefinition entries with identifiers 11 and 12. A
            // group with no join rows gives an empty list.
            return await _dbContext.PlayersGroupes.Where(c => c.GroupeId == (long)identifier).Select(p => new TypeWithIdentifier(){ EntityType = type, Identifier = p.PlayerId }).ToListAsync();
        }
    }
}
