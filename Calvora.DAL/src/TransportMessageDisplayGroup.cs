/*
 * A named display group inside a display group collection owns a set of targets, and when it is
 * tracked it works out which target rows to add, update, delete or leave alone. BeforeTrackAsync
 * loads the stored group with its targets, compares them with the in-memory targets by Type and
 * Value, and appends the resulting entities, each with its state set, to the changes list. Targets
 * are matched by content, not by Id.
 */
using Calvora.Common;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.DAL.Entities
{
    public class TransportMessageDisplayGroup : NorleTroEntity, INorleTroEntityWithDates
    {
        public TransportMessageDisplayGroup()
        {
            // Starts empty so BeforeTrackAsync can iterate the targets of a new group without a
            // null check.
            TransportMessageDisplayGroupTargets = new HashSet<TransportMessageDisplayGroupTarget>();
        }

        [StringLength(255)]
        public string Name { get; set; } = null!;

        public long TransportMessageDisplayGroupCollectionId { get; set; }

        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }

        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }

        [RelatedEntity(RelationType.Requirement, "TransportMessageDisplayGroupCollectionId")]
        public virtual TransportMessageDisplayGroupCollection? TransportMessageDisplayGroupCollection { get; set; }

        [RelatedEntityList(RelationType.Child, "Id", false)]
        public virtual ICollection<TransportMessageDisplayGroupTarget> TransportMessageDisplayGroupTargets { get; set; }

        public async override Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
        {
            // The stored row, with its targets included, is looked up by this group's Id; null
            // means the group is new.
            var exists = await context.TransportMessageDisplayGroups.Include(t => t.TransportMessageDisplayGroupTargets).FirstOrDefaultAsync(m => m.Id == Id).ConfigureAwait(false);
            if (exists != null)
            {
                var newItems = new List<TransportMessageDisplayGroupTarget>();
                // Stored targets with no in-memory match on Type and Value; each is queued as
                // Deleted and remembered in newItems.
                var toInsert = exists.TransportMessageDisplayGroupTargets.Where(db => !TransportMessageDisplayGroupTargets.Any(l => db.Type == l.Type && db.Value == l.Value));

                foreach (var messageTarget in toInsert)
                {
                    messageTarget.EntityState = Common.EntityState.Deleted;
                    changes.Add(messageTarget);
                    newItems.Add(messageTarget);
                }

                EntityState = Common.EntityState.Modified;
                changes.Add(this);

                // Example: stored (1,"a"), (2,"b"); incoming (1,"a"), (2,"c"). (2,"b") was queued
                // Deleted above; (1,"a") matches and is detached; (2,"c") has no match and becomes
                // Added, or Modified when it reuses the deleted row's Id.
                foreach (var messageTarget in TransportMessageDisplayGroupTargets.ToList())
                {
                    var exist = exists.TransportMessageDisplayGroupTargets.Any(db => db.Type == messageTarget.Type && db.Value == messageTarget.Value);
                    if (!exist)
                    {
                        // An edited target that kept its Id takes its stored row: the stored copy queued
                        // above is dropped and the row updated, as both can't be tracked under one key.
                        var storedTarget = newItems.FirstOrDefault(db => db.Id == messageTarget.Id);
                        messageTarget.EntityState = storedTarget != null && changes.Remove(storedTarget) ? Common.EntityState.Modified : Common.EntityState.Added;
                        changes.Add(messageTarget);
                    }
                    else
                    {
                        if (!newItems.Contains(messageTarget))
                        {
                            // Unchanged targets are left out of changes and detached from the
                            // context.
                            context.Entry(messageTarget).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                        }
                    }
                }
            }
            else
            {
                // No stored group exists, so the group and each of its targets are queued as
                // Added.
                EntityState = Common.EntityState.Added;
                changes.Add(this);
                foreach (var messageTarget in TransportMessageDisplayGroupTargets)
                {
                    messageTarget.EntityState = Common.EntityState.Added;
                    changes.Add(messageTarget);
                }
            }
        }
    }
}
