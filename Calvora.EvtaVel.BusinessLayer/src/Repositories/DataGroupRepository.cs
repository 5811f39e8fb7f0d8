/*
 * Resolves data groups and their relations. DataGroupRepository reports a group's parents: an
 * account group, a parent data group, or both. The two related repositories below load a group's
 * direct children from the same table. Parent ids are built as deferred queries over
 * _context.Datagroups and passed, with the target type, to the base helper
 * _GetParentsTypeWithIdentifierAsync together with one shared list. The second parents overload
 * narrows that work by the requested types, and when only account groups are wanted it asks
 * HierarchyUtils instead.
 */
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.BusinessLayer.Util;
using Calvora.EvtaVel.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    /// <summary>
    /// Data groups are shared and checked under ObjectPermissionsObjectType.FOLDER.
    /// </summary>
    public class DataGroupRepository : BaseJalbeNorRepository<Calvora.Common.DataGroup, DAL.Entities.DataGroup>
    {
        protected override ObjectPermissionsObjectType ObjectShareType => ObjectPermissionsObjectType.FOLDER;

        public DataGroupRepository(IxraNix context,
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
        /// The helper is called for account groups before data groups. Each call gets a query that
        /// is empty when its column is null, so a group with neither GroupAccountId nor ParentGroup
        /// set adds nothing. The identifier must be a boxed long because of the (long) unboxing
        /// cast.
        /// </summary>
        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            var parents = new List<TypeWithIdentifier>();
            //caso 1, le padre direttamente un account
            var parentIdentifiers1 = _context.Datagroups.Where(g => g.Id == ((long) identifier) && g.GroupAccountId != null).Select(g => g.GroupAccountId.Value);
            await _GetParentsTypeWithIdentifierAsync<long, Calvora.Common.AccountGroup>(parentIdentifiers1, parents, true).ConfigureAwait(false);

            //caso 2 le padre direttamente un datagroup (ricorsivo)
            var parentIdentifiers2 = _context.Datagroups.Where(g => g.Id == ((long) identifier) && g.ParentGroup != null).Select(g => g.ParentGroup.Value);
            await _GetParentsTypeWithIdentifierAsync<long, Calvora.Common.DataGroup>(parentIdentifiers2, parents, true).ConfigureAwait(false);

            return parents;
        }

        /// <summary>
        /// The work depends on lookingForTypes. When it holds DataGroup, the same two lookups as
        /// the one-argument overload run, and AccountGroup is not checked on its own. When it holds
        /// AccountGroup but not DataGroup, HierarchyUtils resolves the account group. For any other
        /// set of types the list comes back empty. A null lookingForTypes makes Any throw
        /// ArgumentNullException.
        /// </summary>
        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier, ICollection<Type> lookingForTypes)
        {
            var parents = new List<TypeWithIdentifier>();
            // Convert.ToInt64 accepts any convertible identifier, such as a boxed int or a numeric
            // string. This value is used only for the HierarchyUtils call below.
            long id = Convert.ToInt64(identifier);
            if (lookingForTypes.Any(t => t == typeof(Calvora.Common.DataGroup)))
            {
                //caso 1, le padre direttamente un account
                var parentIdentifiers1 = _context.Datagroups.Where(g => g.Id == ((long) identifier) && g.GroupAccountId != null).Select(g => g.GroupAccountId.Value);
                await _GetParentsTypeWithIdentifierAsync<long, Calvora.Common.AccountGroup>(parentIdentifiers1, parents, true).ConfigureAwait(false);

                //caso 2 le padre direttamente un datagroup (ricorsivo)
                var parentIdentifiers2 = _context.Datagroups.Where(g => g.Id == ((long) identifier) && g.ParentGroup != null).Select(g => g.ParentGroup.Value);
                await _GetParentsTypeWithIdentifierAsync<long, Calvora.Common.DataGroup>(parentIdentifiers2, parents, true).ConfigureAwait(false);
            }
            else if (lookingForTypes.Any(t => t == typeof(Calvora.Common.AccountGroup)))
            {
                var accountGroupTypeWithId = await HierarchyUtils.GetAccountGroupIdForDataGroupAsync(_context, id).ConfigureAwait(false);
                // A null result means no account group was found, so nothing is added and the list
                // stays empty.
                if (accountGroupTypeWithId != null)
                {
                    parents.Add(accountGroupTypeWithId);
                }
            }
            return parents;
        }
    }

    /// <summary>
    /// Loads the direct children of a data group: the rows whose ParentGroup equals the given id,
    /// for a List&lt;Calvora.Common.DataGroup&gt; result. Example: with groups 5 and 6 under 2 and
    /// group 8 under 5, identifier 2 gives 5 and 6 but not 8.
    /// </summary>
    public class DataGroupChildrenRepositoryRelatedRepository : BaseJalbeNorRelatedRepository<
                                    Calvora.Common.DataGroup, List<Calvora.Common.DataGroup>,
                                    Calvora.Common.DataGroup, DAL.Entities.DataGroup>
    {

        public DataGroupChildrenRepositoryRelatedRepository(IxraNix context,
            IAuthorizationService authorizationService,
            IMapper mapper,
            IUpdateNotifierService updateNotifierService = null,
            ILogger logger = null) : base(context,
            authorizationService,
            mapper,
            updateNotifierService,
            logger)
        {

        }

        protected override async Task<IEnumerable<DAL.Entities.DataGroup>> _GetDatabaseEntitiesAsync(object identifier)
        {
            // Root groups, whose ParentGroup is null, never match, because comparing null with a
            // long value is false.
            return await _context.Datagroups.Where(f => f.ParentGroup == (long)identifier)
                                            .ToListAsync().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Runs the same child query as the repository above and differs only in its type arguments, so
    /// its rows become DataGroupWithChildren items in a List&lt;DataGroupWithChildren&gt;.
    /// </summary>
    public class DataGroupDataGroupWitchChildrenRepositoryRelatedRepository : BaseJalbeNorRelatedRepository<
                            Calvora.Common.DataGroup, List<DataGroupWithChildren>,
                            DataGroupWithChildren, DAL.Entities.DataGroup>
    {
        public DataGroupDataGroupWitchChildrenRepositoryRelatedRepository(IxraNix context,
         IAuthorizationService authorizationService,
         IMapper mapper,
         IUpdateNotifierService updateNotifierService = null,
         ILogger logger = null) : base(context,
         authorizationService,
         mapper,
         updateNotifierService,
         logger)
        {

        }

        protected override async Task<IEnumerable<DAL.Entities.DataGroup>> _GetDatabaseEntitiesAsync(object identifier)
        {
            return await _context.Datagroups.Where(f => f.ParentGroup == (long)identifier)
                                            .ToListAsync().ConfigureAwait(false);

        }
    }
}
