/*
 * Prepares a message item and its child rows for saving. BeforeTrackAsync loads the stored copy of
 * the item and compares it with the in-memory one. Each entity that needs a write is added to the
 * changes list with an Added, Modified or Deleted state. Input values are matched to stored rows
 * by Id, while font links are matched by FontFamilyId. The item itself is Added when no stored
 * copy exists and Modified otherwise.
 */
using System;
using Calvora.Common;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using EntityState = Calvora.Common.EntityState;

namespace Calvora.DAL.Entities;

public class MessageItem : NorleTroEntity, INorleTroEntityWithDates
{
    /// <summary>
    /// The child collections start empty rather than null, so BeforeTrackAsync can enumerate them
    /// without checks.
    /// </summary>
    public MessageItem()
    {
        MessageClipItems = new HashSet<MessageClipItem>();
        MessageInputValues = new HashSet<MessageItemInputValue>();
        MessageItemFontFamilies = new HashSet<MessageItemFontFamilies>();
    }

    public DateTime? StartDate { get; set; }
    public DateTime? EndDate { get; set; }
    public byte AlwaysShow { get; set; }
    public string Title { get; set; }
    public long MessageCollectionId { get; set; }
    public int Position { get; set; }
    public byte Active { get; set; }
    [CreationDate] public DateTimeOffset CreationDate { get; set; }
    [ModificationDate] public DateTimeOffset LastUpdate { get; set; }
    public byte IsPreview { get; set; }
    [RelatedEntity(RelationType.Requirement, nameof(MessageCollectionId))]
    public MessageCollection MessageCollection { get; set; }
    [RelatedEntityList(RelationType.Child, nameof(MessageClipItem.Id))]
    public ICollection<MessageClipItem> MessageClipItems { get; set; }
    [RelatedEntityList(RelationType.Child, nameof(MessageItemInputValue.Id))]
    public ICollection<MessageItemInputValue> MessageInputValues { get; set; }
    [RelatedEntityList(RelationType.Child, nameof(Id))]
    public ICollection<MessageItemFontFamilies> MessageItemFontFamilies { get; set; }

    public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
    {
        // Loads the stored item with both child collections by Id, which is the baseline the
        // in-memory state is compared against.
        var original = await context.MessageItem.Include(t => t.MessageItemFontFamilies).Include(t => t.MessageInputValues).FirstOrDefaultAsync(m => m.Id == Id).ConfigureAwait(false);
        if (original != null)
        {
            var deletedValues = new List<MessageItemInputValue>();
            var deletedFonts = new List<MessageItemFontFamilies>();

            foreach (var inputValue in MessageInputValues.Where(i => i.EntityState == EntityState.Unchanged).ToList())
            {
                // An Unchanged value is replaced when another value for the same InputFieldId
                // carries a new state, so the older one is deleted.
                if (MessageInputValues.Any(i => i != inputValue && i.InputFieldId == inputValue.InputFieldId && i.EntityState != EntityState.Unchanged))
                {
                    inputValue.EntityState = EntityState.Deleted;
                    changes.Add(inputValue);
                    deletedValues.Add(inputValue);
                }
            }

            // Stored values no longer in memory are deleted. The deletedValues check keeps a row
            // from being queued twice.
            foreach (var inputValue in original.MessageInputValues.Where(db => !MessageInputValues.Any(l => l.Id == db.Id) && !deletedValues.Any(l => l.Id == db.Id)))
            {
                inputValue.EntityState = EntityState.Deleted;
                changes.Add(inputValue);
                deletedValues.Add(inputValue);
            }

            // Font links are compared by FontFamilyId, not Id. For example, stored fonts {1,2} and
            // in-memory fonts {2,3} delete 1, add 3 and keep 2.
            foreach (var font in original.MessageItemFontFamilies.Where(db => !MessageItemFontFamilies.Any(l => l.FontFamilyId == db.FontFamilyId)))
            {
                font.EntityState = EntityState.Deleted;
                changes.Add(font);
                deletedFonts.Add(font);
            }

            EntityState = EntityState.Modified;
            changes.Add(this);
            foreach (var messageFont in MessageItemFontFamilies.ToList())
            {
                // A font absent from the stored copy is a new link and must be inserted.
                if (!original.MessageItemFontFamilies.Any(db => db.FontFamilyId == messageFont.FontFamilyId))
                {
                    messageFont.EntityState = EntityState.Added;
                    changes.Add(messageFont);
                }
                else if (!deletedFonts.Contains(messageFont))
                {
                    // A link that already exists needs no write, so it is detached from the
                    // context.
                    context.Entry(messageFont).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                }
            }

            foreach (var messageItemValue in MessageInputValues.ToList())
            {
                if (!original.MessageInputValues.Any(db => db.Id == messageItemValue.Id))
                {
                    messageItemValue.EntityState = EntityState.Added;
                    changes.Add(messageItemValue);
                }
                else if (messageItemValue.EntityState != EntityState.Deleted && !deletedValues.Contains(messageItemValue))
                {
                    // An existing value that is not queued for deletion is written back as an
                    // update.
                    context.Entry(messageItemValue).State = Microsoft.EntityFrameworkCore.EntityState.Modified;
                }
            }
        }
        else
        {
            // With no stored copy, the item and every child are inserted.
            EntityState = EntityState.Added;
            changes.Add(this);
            foreach (var mi in MessageItemFontFamilies)
            {
                mi.EntityState = EntityState.Added;
                changes.Add(mi);
            }

            foreach (var on in MessageInputValues)
            {
                on.EntityState = EntityState.Added;
                changes.Add(on);
            }
        }
    }
}
