/*
 * Repository for account groups whose delete is logical: instead of removing rows, it sets Deleted
 * and Active flags on the group, all its descendant groups, and their sites, players, display
 * devices, users and login provider links. The root's sites and users are loaded first, then a
 * local recursive function walks the child groups depth first. Parent lookup returns at most the
 * one non-deleted parent id. A static query builder that includes LoginPartners is shared with the
 * instance GetQuery override.
 */
using AutoMapper;
using Calvora.Common.DataHandler;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.DAL.Entities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Calvora.Common;
using System.Linq;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class AccountGroupRepository : BaseJalbeNorRepository<Calvora.Common.AccountGroup, Calvora.DAL.Entities.GroupAccount>
    {
        public AccountGroupRepository(Calvora.DAL.Entities.IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        {
        }

        /// <summary>
        /// Marks both the resource and the entity Deleted, then flags the whole subtree; nothing
        /// here calls SaveChanges.
        /// </summary>
        protected override async Task _DeleteAsync(Calvora.Common.IBaseEntity resource, DAL.Entities.GroupAccount dbEntity)
        {
            //recursively delete all childs
            resource.EntityState = Calvora.Common.EntityState.Deleted;
            dbEntity.EntityState = Calvora.Common.EntityState.Deleted;
            // Setting the entry to Unchanged drops any pending state, such as Deleted, that would
            // remove the row, while the flag edits made below are still detected as modifications.
            _context.Entry(dbEntity).State = Microsoft.EntityFrameworkCore.EntityState.Unchanged;

            // Depth first, with one query per group. For group 1 with child 2 and grandchild 3, it
            // flags 1, recurses into 2, then into 3, and marks 3's sites and users before those of
            // 2 and then 1.
            async Task DoLogicalUpdate(DAL.Entities.GroupAccount group)
            {
                group.Deleted = true;
                group.Active = false;

                // AsTracking keeps the children and their included rows tracked so their flag
                // edits can be saved; groups that are already deleted are not skipped.
                var childQuery = _context.GroupAccounts.AsTracking()
                    .Include(g => g.Sites)
                    .ThenInclude(s => s.Players).ThenInclude(p => p.DisplayDevices)
                    .Include(g => g.Iusers).ThenInclude(u => u.LinkIUserLoginProviders)
                    .Where(g => g.ParentGroup == group.Id);
                var childs = await childQuery.ToListAsync().ConfigureAwait(false);

                foreach (var child in childs)
                {
                    await DoLogicalUpdate(child).ConfigureAwait(false);
                }

                var sites = group.Sites;
                foreach (var site in sites)
                {
                    site.Deleted = true;

                    var players = site.Players;
                    foreach (var player in players)
                    {
                        player.Deleted = true;
                        player.Active = 0;

                        var displayDevices = player.DisplayDevices;
                        foreach (var reg in displayDevices)
                        {
                            reg.Active = 0;
                            reg.Deleted = true;
                        }
                    }
                }

                var iusers = group.Iusers;

                foreach (var iuser in iusers)
                {
                    iuser.Active = 0;
                    iuser.Deleted = true;

                    var provider = iuser.LinkIUserLoginProviders;

                    foreach (var p in provider)
                    {
                        p.Deleted = true;
                    }
                }
            }

            // The root does not come through childQuery, so its sites and users are loaded here
            // first, because DoLogicalUpdate reads these collections.
            dbEntity.Sites = await _context.Sites
                                           .AsTracking()
                                           .Include(s => s.Players)
                                           .ThenInclude(p => p.DisplayDevices)
                                           .Where(s => s.GroupAccountId == dbEntity.Id)
                                           .ToListAsync().ConfigureAwait(false);

            dbEntity.Iusers = await _context.Iusers
                .AsTracking()
                .Include(u => u.LinkIUserLoginProviders)
                .Where(u => u.GroupAccountId == dbEntity.Id)
                .ToListAsync().ConfigureAwait(false);

            await DoLogicalUpdate(dbEntity).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds a deferred query for the parent id of a non-deleted group. For example, group 7
        /// with ParentGroup 3 yields 3, while a root or deleted group yields nothing, and the
        /// helper fills result.
        /// </summary>
        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            var result = new List<TypeWithIdentifier>();


            var ids = _context.GroupAccounts
                        .Where(g => g.Id == (long)identifier && g.ParentGroup != null && !g.Deleted)
                        .Select(g => g.ParentGroup.Value);

            await _GetParentsTypeWithIdentifierAsync<long, Calvora.Common.AccountGroup>(ids, result, true).ConfigureAwait(false);

            return result;
        }

        protected override IQueryable<DAL.Entities.GroupAccount> GetQuery()
        {
            return GetQuery(_context);
        }

        /// <summary>
        /// Static so that any context can build the query with LoginPartners included; the override
        /// above passes in the repository's own context.
        /// </summary>
        public static IQueryable<DAL.Entities.GroupAccount> GetQuery(DAL.Entities.IxraNix context)
        {
            return context.GroupAccounts.Include(p => p.LoginPartners);
        }
    }
}
