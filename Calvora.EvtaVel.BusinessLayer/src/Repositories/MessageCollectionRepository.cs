/*
 * Handles message collections through the shared repository base, declares MESSAGE_COLLECTION as
 * their object share type, and tells the base which objects a collection hangs from. Two lookups
 * append to one parent list: first every clip that uses the collection, then its owning account
 * group.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Data.Messages;
using Calvora.EvtaVel.Playlist.Clips;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MessageCollection = Calvora.EvtaVel.Data.Messages.MessageCollection;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class MessageCollectionRepository : BaseJalbeNorRepository<MessageCollection, DAL.Entities.MessageCollection>
    {
        /// <summary>
        /// Share type that the base class uses for objects served by this repository.
        /// </summary>
        protected override ObjectPermissionsObjectType ObjectShareType => ObjectPermissionsObjectType.MESSAGE_COLLECTION;

        public MessageCollectionRepository(IxraNix context, IAuthorizationService authorizationService,
            IRepositoryProvider repositoryProvider, IMapper mapper,
            IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, repositoryProvider,
            mapper, updateNotifierService, logger)
        {
        }

        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            var parents = new List<TypeWithIdentifier>();


            // Each MessageClips row that points at this collection adds a Clip parent, keyed by
            // that row's playlist element id, so one collection can have several clip parents.
            await _GetParentsTypeWithIdentifierAsync<long, Clip>(_context.MessageClips.Where(p => p.MessageCollectionId == (long) identifier)
                .Select(p => p.PlaylistElementId), parents).ConfigureAwait(false);

            // The account group is added only when AccountGroupId has a value. Unlike the clip
            // lookup, this call passes true as the helper's extra flag.
            await _GetParentsTypeWithIdentifierAsync<long, AccountGroup>(_context.MessageCollection.Where(p => p.Id == (long) identifier && p.AccountGroupId.HasValue)
                .Select(p => p.AccountGroupId.Value), parents, true).ConfigureAwait(false);
            return parents;
        }
    }
}
