/*
 * Entity that ties a playlist element to a message collection and an optional template, and holds
 * clip items that each point to a message item. BeforeTrackAsync looks for a stored clip with the
 * same PlaylistElementId. It then turns this instance into either an update of that row or an
 * insert, and adds every entity that must be saved to the shared changes list. Stored items
 * missing from this instance are marked deleted, new items are marked added, and items that are
 * already stored are detached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Transactions;
using Calvora.Common;
using EntityState = Calvora.Common.EntityState;
using Microsoft.EntityFrameworkCore;

namespace Calvora.DAL.Entities
{
    public class MessageClip : NorleTroEntity
    {
        public MessageClip()
        {
            MessageClipItems = new HashSet<MessageClipItem>();
        }
        public long PlaylistElementId { get; set; }
        public long MessageCollectionId { get; set; }

        public byte DisplayAllCollectionMessages { get; set; }
        public long? TemplateId { get; set; }
        [RelatedEntity(RelationType.Parent, "MessageCollectionId")]
        public MessageCollection MessageCollection { get; set; }
        [RelatedEntity(RelationType.Parent, "TemplateId")]
        public Template Template { get; set; }
        [RelatedEntity(RelationType.Requirement, "PlaylistElementId")]
        public PlaylistElement PlaylistElement { get; set; }

        [RelatedEntityList(RelationType.Link, "Id")]
        public ICollection<MessageClipItem> MessageClipItems { get; set; }

        public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
        {
            // Matches on PlaylistElementId rather than Id, and loads the stored clip items so they
            // can be compared with the incoming ones below.
            var messageClip = await context.MessageClips.Include(m => m.MessageClipItems)
                .FirstOrDefaultAsync(m => m.PlaylistElementId == this.PlaylistElementId).ConfigureAwait(false);

            bool messageClipExists = messageClip != null;
            List<MessageClipItem> deleted = [];

            if (messageClipExists)
            {
                // Stored items whose MessageItemId does not appear among the incoming items are
                // marked for deletion; for example, stored {1,2} and incoming {2,3} deletes item
                // 1.
                foreach (MessageClipItem mci in messageClip.MessageClipItems.Where(db => !MessageClipItems.Any(i => i.MessageItemId == db.MessageItemId)))
                {
                    mci.EntityState = EntityState.Deleted;
                    changes.Add(mci);
                    deleted.Add(mci);
                }

                // Detaching and then taking the stored Id makes this instance update the existing
                // row instead of inserting a second clip for the same playlist element.
                context.Detach(this);
                Id = messageClip.Id;
                EntityState = EntityState.Modified;
                changes.Add(this);
            }
            else
            {
                EntityState = EntityState.Added;
                changes.Add(this);
            }

            // Runs before the incoming items are sorted, so any item it removes is neither added
            // nor detached.
            await DeleteClipItemsOfSandboxMessages(context).ConfigureAwait(false);


            if (messageClipExists)
            {
                foreach (MessageClipItem clipItem in MessageClipItems.ToList())
                {
                    bool mCIExistsInDB = messageClip.MessageClipItems.Any(db => db.MessageItemId == clipItem.MessageItemId);

                    if (!mCIExistsInDB)
                    {
                        clipItem.EntityState = EntityState.Added;
                        changes.Add(clipItem);
                    }
                    else if (!deleted.Contains(clipItem))
                    {
                        // The item is already stored and kept, so it is detached to stop the
                        // context from tracking it again as part of this clip.
                        context.Entry(clipItem).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                    }
                }
            }
            else // mark new items as added
            {
                foreach (MessageClipItem mci in MessageClipItems)
                {
                    mci.EntityState = EntityState.Added;
                    changes.Add(mci);
                }
            }
        }

        private async Task DeleteClipItemsOfSandboxMessages(IxraNix context)
        {
            // PlaylistElement must be set before this runs. Only items whose MessageItem
            // navigation is null are checked against the database.
            if(PlaylistElement.AllowPlaylistNull && MessageClipItems.Any(m => m.MessageItem == null))
            {
                var messageItemIds = MessageClipItems.Where(m => m.MessageItem == null).Select(c => c.MessageItemId).ToList();
                List<long> existingClipItems = await context.MessageItem.Where(m => messageItemIds.Contains(m.Id)).Select(m => m.Id).ToListAsync().ConfigureAwait(false);
                // These are the ids that have no row in MessageItem; for example, candidates {4,7}
                // with only 4 stored leaves 7, and its clip item is then removed.
                var itemsToExclude = messageItemIds.Where(mi => !existingClipItems.Contains(mi));

                foreach (var excludedClipItem in itemsToExclude)
                    MessageClipItems.Remove(MessageClipItems.First(mi => mi.MessageItemId == excludedClipItem));
            }
        }
    }
}
