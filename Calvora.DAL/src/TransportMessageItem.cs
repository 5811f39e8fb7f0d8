/*
 * Defines a message item that belongs to a message collection and owns content, target and date
 * rows. Before the item is tracked, it reconciles the incoming item with the stored one.
 * BeforeTrackAsync loads the stored item with its three child sets and flags stored children
 * missing from the incoming item as Deleted. It then flags the item Modified and flags new
 * incoming children Added, appending each flagged entity to the shared changes list. Contents and
 * dates are matched by Id, but targets are matched by Type and Value. When no stored row exists,
 * the whole item and its children are flagged Added.
 */
using Calvora.Common;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.DAL.Entities;

public class TransportMessageItem : NorleTroEntity, INorleTroEntityWithDates
{
    /// <summary>
    /// Starts each child set empty, so the Any and foreach calls in BeforeTrackAsync see no null on
    /// a newly built item.
    /// </summary>
    public TransportMessageItem()
    {
        TransportMessageItemContents = new HashSet<TransportMessageItemContent>();
        TransportMessageItemTargets = new HashSet<TransportMessageItemTarget>();
        TransportMessageItemDates = new HashSet<TransportMessageItemDate>();
    }

    public bool Active { get; set; }

    public long TransportMessageCollectionId { get; set; }

    public byte MessageType { get; set; }

    [StringLength(7)]
    [Unicode(false)]
    public string TextColor { get; set; }

    [StringLength(7)]
    [Unicode(false)]
    public string BackgroundColor { get; set; }

    [CreationDate]
    public DateTimeOffset CreationDate { get; set; }

    [ModificationDate]
    public DateTimeOffset LastUpdate { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(TransportMessageCollectionId), false, false)]
    public TransportMessageCollection TransportMessageCollection { get; set; }

    [RelatedEntityList(RelationType.Link, nameof(Id), false)]
    public ICollection<TransportMessageItemContent> TransportMessageItemContents { get; set; }

    [RelatedEntityList(RelationType.Link, nameof(Id), false)]
    public ICollection<TransportMessageItemTarget> TransportMessageItemTargets { get; set; }

    [RelatedEntityList(RelationType.Link, nameof(Id), false)]
    public ICollection<TransportMessageItemDate> TransportMessageItemDates { get; set; }

    public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
    {
        // Loads the stored item and all three child sets, using AsSplitQuery to run separate
        // queries rather than one joined query. The result is null when no row has this Id, which
        // selects the else branch.
        var foundEntity = await context.TransportMessageItems.AsSplitQuery().Include(t => t.TransportMessageItemContents).Include(t => t.TransportMessageItemDates).Include(t => t.TransportMessageItemTargets).FirstOrDefaultAsync(m => m.Id == Id).ConfigureAwait(false);
        if (foundEntity != null)
        {
            var addedItems = new List<TransportMessageItemContent>(); var createdTargets = new List<TransportMessageItemTarget>(); var addedDates = new List<TransportMessageItemDate>();
            // Stored contents whose Id is absent from the incoming set are flagged Deleted, and
            // addedItems records them so the incoming pass below can tell these objects apart.
            foreach (var dbContent in foundEntity.TransportMessageItemContents.Where(db => !TransportMessageItemContents.Any(l => l.Id == db.Id)))
            {
                dbContent.EntityState = Calvora.Common.EntityState.Deleted; changes.Add(dbContent); addedItems.Add(dbContent);
            }
            // A target whose Value was edited no longer matches, so it counts as both stored-only
            // and incoming-only; if it kept its Id, it is updated in place below.
            foreach (var dbTarget in foundEntity.TransportMessageItemTargets.Where(db => !TransportMessageItemTargets.Any(l => l.Type == db.Type && l.Value == db.Value)))
            {
                dbTarget.EntityState = Calvora.Common.EntityState.Deleted; changes.Add(dbTarget); createdTargets.Add(dbTarget);
            }
            // Dates follow the same Id rule as contents, with addedDates holding the stored dates
            // flagged Deleted.
            foreach (var dbDate in foundEntity.TransportMessageItemDates.Where(db => !TransportMessageItemDates.Any(l => l.Id == db.Id)))
            {
                dbDate.EntityState = Calvora.Common.EntityState.Deleted; changes.Add(dbDate); addedDates.Add(dbDate);
            }
            // The item itself is flagged Modified whenever a stored row exists, whether or not any
            // of its fields changed.
            EntityState = Calvora.Common.EntityState.Modified; changes.Add(this);
            foreach (var messageContent in TransportMessageItemContents.ToList())
            {
                // An incoming content with no stored match by Id is Added through changes. A
                // matched one is not put in changes; instead its EF Core entry is set to Modified
                // so its current values are written.
                if (!foundEntity.TransportMessageItemContents.Any(db => db.Id == messageContent.Id))
                {
                    messageContent.EntityState = Calvora.Common.EntityState.Added; changes.Add(messageContent);
                }
                else if (!addedItems.Contains(messageContent))
                {
                    context.Entry(messageContent).State = Microsoft.EntityFrameworkCore.EntityState.Modified;
                }
            }
            foreach (var messageTarget in TransportMessageItemTargets.ToList())
            {
                if (!foundEntity.TransportMessageItemTargets.Any(db => db.Type == messageTarget.Type && db.Value == messageTarget.Value))
                {
                    // An edited target that kept its Id takes its stored row: the stored copy queued above
                    // is dropped and the row updated, as both can't be tracked under one key.
                    var storedTarget = createdTargets.FirstOrDefault(db => db.Id == messageTarget.Id);
                    // Example: stored target Id 5 holds (1, "B") and incoming target Id 5 holds
                    // (1, "C"). The first target loop queued the stored copy as Deleted; Remove
                    // takes it back out of changes and returns true, so the incoming object goes
                    // in as Modified. When no queued stored target shares its Id, it is Added.
                    messageTarget.EntityState = storedTarget != null && changes.Remove(storedTarget) ? Calvora.Common.EntityState.Modified : Calvora.Common.EntityState.Added; changes.Add(messageTarget);
                }
                else if (!createdTargets.Contains(messageTarget))
                {
                    // A target equal in Type and Value to a stored one needs no write, so its
                    // entry is detached from the EF Core tracker and the stored row is left as it
                    // is.
                    context.Entry(messageTarget).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                }
            }
            foreach (var messageDates in TransportMessageItemDates.ToList())
            {
                if (!foundEntity.TransportMessageItemDates.Any(db => db.Id == messageDates.Id))
                {
                    messageDates.EntityState = Calvora.Common.EntityState.Added; changes.Add(messageDates);
                }
                else if (!addedDates.Contains(messageDates))
                {
                    // Matching dates are written through their EF Core entry as Modified, the same
                    // way contents are.
                    context.Entry(messageDates).State = Microsoft.EntityFrameworkCore.EntityState.Modified;
                }
            }
        }
        else
        {
            // With no stored row for this Id, the item and every child are flagged Added.
            EntityState = Calvora.Common.EntityState.Added; changes.Add(this);
            foreach (var messageContent in TransportMessageItemContents) { messageContent.EntityState = Calvora.Common.EntityState.Added; changes.Add(messageContent); }
            foreach (var messageItemTarget in TransportMessageItemTargets) { messageItemTarget.EntityState = Calvora.Common.EntityState.Added; changes.Add(messageItemTarget); }
            foreach (var messageDates in TransportMessageItemDates) { messageDates.EntityState = Calvora.Common.EntityState.Added; changes.Add(messageDates); }
        }
    }
}
