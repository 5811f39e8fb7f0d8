/*
 * Stores message items, and before a batch is saved it renumbers Position in every collection that
 * the batch touches, so that collection ends with positions 1..n and no gaps. EndBatch groups the
 * batched entities by collection, rebuilds each order in memory from the tracked rows, and then
 * hands over to the base EndBatch for saving. The static GetQuery lets related repositories load
 * items with the same input values and font families.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Data.Messages;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EntityState = Calvora.Common.EntityState;
using MessageCollection = Calvora.EvtaVel.Data.Messages.MessageCollection;
using MessageItem = Calvora.EvtaVel.Data.Messages.MessageItem;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class MessageRepository: BaseJalbeNorRepository<MessageItem, DAL.Entities.MessageItem>
    {
        public MessageRepository(IxraNix context, IAuthorizationService authorizationService
            ,IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, 
            ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService,
            logger)
        {
        }
        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            var parents = new List<TypeWithIdentifier>();

            await _GetParentsTypeWithIdentifierAsync<long, MessageCollection>(_context.MessageItem.Where(e => e.Id == (long)identifier).Select(e => e.MessageCollectionId), parents, true)
                .ConfigureAwait(false);
            
            return parents;
        }

        public override async Task<SaveResult> EndBatch()
        {
            foreach (var collection in batchedDbEntities.GroupBy(c => c.MessageCollectionId)) {
                // Rows are loaded with tracking so the Position values written below reach the
                // save. Rows whose EntityState is Added are dropped, so an item enters the list
                // only through the batch loop.
                var orginalCollection = (await _context.MessageItem.AsTracking().Where(c => c.MessageCollectionId == collection.Key)
                    .OrderBy(c => c.Position).ToListAsync().ConfigureAwait(false))
                    .Where(c => c.EntityState != EntityState.Added).ToList();
                // Stored items that are not in this batch get SkipBeforeTrack set. They stay in
                // the list and are still renumbered.
                foreach (var messageItem in orginalCollection.Where(c=>!collection.Any(oc=>oc.Id == c.Id))) {
                   messageItem.SkipBeforeTrack = true;
                }
                // Batched messages are placed in ascending Position order, and each insert shifts
                // the ones after it. Deleted messages are not placed here.
                foreach (var message in collection.OrderBy(c => c.Position).Where(c=>c.EntityState!=EntityState.Deleted))
                {
                    int newPosition = 0;

                    DAL.Entities.MessageItem old = orginalCollection.FirstOrDefault(c => c.Id == message.Id);
                    // An existing item sent with Position 0 keeps its slot. Its index is read
                    // before it is removed, and it is inserted back at that index.
                    if (old != null && message.Position == 0)
                    {
                        newPosition = orginalCollection.FindIndex(c => c.Id == message.Id);
                        orginalCollection.Remove(old);
                    }
                    else
                    {
                        if (old != null)
                        {
                            orginalCollection.Remove(old);
                        }
                        // A positive Position is 1-based, so 3 becomes index 2.
                        if (message.Position > 0)
                        {
                            newPosition = message.Position - 1;
                        }
                        else
                        {
                            // Zero or negative values count from the end. With 4 items left, -1
                            // gives 4 - 1 + 1 = 4, the last slot, and -2 gives 3. A new item with
                            // Position 0 gives 5, which the clamp turns into an append.
                            newPosition = orginalCollection.Count + message.Position + 1;
                        }

                    }

                    // Clamping keeps Insert within 0..Count. A Position past the end is appended,
                    // and a very negative one goes first.
                    if (newPosition < 0) newPosition = 0;
                    if (newPosition > orginalCollection.Count) newPosition = orginalCollection.Count;

                    orginalCollection.Insert(newPosition, message);
                }

                // Every item still in the list, whether the batch touched it or not, is renumbered
                // from 1 in list order.
                int index = 1;
               foreach (var item in orginalCollection)
               {
                    item.Position = index;
                    index++;
               }
            }

            return await base.EndBatch().ConfigureAwait(false);
        }

        /// <summary>
        /// Instance query used by the base. It delegates to the static form so both load the same
        /// related rows.
        /// </summary>
        protected override IQueryable<DAL.Entities.MessageItem> GetQuery()
        {
            return GetQuery(_context);
        }


        public static IQueryable<DAL.Entities.MessageItem> GetQuery(IxraNix context)
        {
            return context.MessageItem
                .Include(p => p.MessageInputValues)
                .Include(m => m.MessageItemFontFamilies);
        }

    }
}
