/*
 * Reconciles a player urgent message configuration with its stored copy before tracking, marking
 * the root and its child rows (input values and font family links) as Added, Modified or Deleted
 * and appending each one to the changes list. If no stored row shares this Id, the whole graph is
 * marked Added. Input values are matched by Id and font families by FontFamilyId. Deletions are
 * worked out first, then this instance is detached and queued as Modified, and the deletion lists
 * keep later loops from changing those rows again.
 */
using Microsoft.EntityFrameworkCore;
using Calvora.Common;
using EntityState = Calvora.Common.EntityState;
namespace Calvora.DAL.Entities;

public class PlayerUrgentMessageConfig : NorleTroEntity, INorleTroEntityWithDates
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PlayerUrgentMessageConfig"/> class.
    /// Inicialitza una nova instància de la classe <see cref="PlayerUrgentMessageConfig"/>.
    /// </summary>
    public PlayerUrgentMessageConfig()
    {
        // Both collections start empty, so BeforeTrackAsync can enumerate them without null
        // checks.
        PlayerUrgentMessageConfigInputValues = new HashSet<PlayerUrgentMessageConfigInputValue>();
        PlayerUrgentMessageConfigsFontFamilies = new HashSet<PlayerUrgentMessageConfigsFontFamilies>();
    }

    public long DisplayId { get; set; }

    public long TemplateId { get; set; }

    public string Name { get; set; }

    public byte Active { get; set; }

    /// <summary>
    /// The new modifier hides a base member of the same name, so code typed as this class sees this
    /// property.
    /// </summary>
    public new bool Deleted { get; set; }

    public byte DefaultMessage { get; set; }

    public DateTimeOffset? LastActive { get; set; }

    [CreationDate]
    public new DateTimeOffset CreationDate { get; set; }

    [ModificationDate]
    public new DateTimeOffset LastUpdate { get; set; }

    public byte? Temporary { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(DisplayId), false, false)]
    public PlayerDisplay Display { get; set; }

    [RelatedEntity(RelationType.Requirement,  nameof(TemplateId), false, false)]
    public Template Template { get; set; }

    [RelatedEntity(RelationType.Parent, nameof(Id), false, false)]
    public ICollection<PlayerUrgentMessageConfigInputValue> PlayerUrgentMessageConfigInputValues { get; set; }
    
    [RelatedEntityList(RelationType.Child, nameof(Id), false)]
    public ICollection<PlayerUrgentMessageConfigsFontFamilies> PlayerUrgentMessageConfigsFontFamilies { get; set; }

    /// <summary>
    /// A stored link counts as removed when no in-memory link has the same FontFamilyId; with
    /// stored {3, 5} and in-memory {5}, the link for 3 is removed.
    /// </summary>
    private bool IsFontFamilyRemoved(PlayerUrgentMessageConfigsFontFamilies db) => !PlayerUrgentMessageConfigsFontFamilies.Any(i => i.FontFamilyId == db.FontFamilyId);

    public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
    {
        // Loads the stored row with both child collections so every comparison below sees database
        // state; null means the row is not stored yet.
        PlayerUrgentMessageConfig current = await context.PlayerUrgentMessageConfigs.Include(p => p.PlayerUrgentMessageConfigInputValues).Include(p => p.PlayerUrgentMessageConfigsFontFamilies).FirstOrDefaultAsync(m => m.Id == Id);

        if (current != null)
        {
            List<PlayerUrgentMessageConfigsFontFamilies> unchangedValues = new List<PlayerUrgentMessageConfigsFontFamilies>();

            List<PlayerUrgentMessageConfigInputValue> deletedValues = new List<PlayerUrgentMessageConfigInputValue>();

            // ToList snapshots the Unchanged items before their states change. An Unchanged value
            // is superseded when another in-memory value for the same InputValueFieldId is not
            // Unchanged; with two values for field 7, one Unchanged and one Added, the Unchanged
            // one is deleted.
            foreach (PlayerUrgentMessageConfigInputValue inputValue in PlayerUrgentMessageConfigInputValues.Where(i => i.EntityState == EntityState.Unchanged).ToList())
            {
                if (PlayerUrgentMessageConfigInputValues.Any(i => i != inputValue && i.InputValueFieldId == inputValue.InputValueFieldId && i.EntityState != EntityState.Unchanged))
                {
                    inputValue.EntityState = EntityState.Deleted;
                    changes.Add(inputValue);
                    deletedValues.Add(inputValue);
                }
            }

            // The deletedValues check stops a row already deleted by the loop above from being
            // added to changes a second time.
            foreach (PlayerUrgentMessageConfigInputValue deleteInputValueItem in current.PlayerUrgentMessageConfigInputValues.Where(db => !PlayerUrgentMessageConfigInputValues.Any(l => l.Id == db.Id) && !deletedValues.Any(l => l.Id == db.Id)))
            {
                deleteInputValueItem.EntityState = EntityState.Deleted;
                changes.Add(deleteInputValueItem);
                deletedValues.Add(deleteInputValueItem);
            }

            foreach (PlayerUrgentMessageConfigsFontFamilies deleteFontFamilyItem in current.PlayerUrgentMessageConfigsFontFamilies.ToList().Where(IsFontFamilyRemoved))
            {
                deleteFontFamilyItem.EntityState = EntityState.Deleted;
                changes.Add(deleteFontFamilyItem);

                // Recorded so the later font family loop leaves these objects' tracking state
                // alone if it meets them.
                unchangedValues.Add(deleteFontFamilyItem);
            }

            // The instance is detached before it takes the stored Id and is queued as Modified.
            context.Detach(this);
            
            Id = current.Id;

            EntityState = EntityState.Modified;
            changes.Add(this);

            foreach (PlayerUrgentMessageConfigsFontFamilies urgentMessageFontFamily in PlayerUrgentMessageConfigsFontFamilies.ToList())
            {
                // Links whose FontFamilyId is not stored are inserted; links already stored are
                // detached so they are not written again.
                if (!current.PlayerUrgentMessageConfigsFontFamilies.Any(db => db.FontFamilyId == urgentMessageFontFamily.FontFamilyId))
                {
                    urgentMessageFontFamily.EntityState = EntityState.Added;
                    changes.Add(urgentMessageFontFamily);
                }
                else if (!unchangedValues.Contains(urgentMessageFontFamily))
                {
                    context.Entry(urgentMessageFontFamily).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                }
            }

            foreach (PlayerUrgentMessageConfigInputValue messageItemValue in PlayerUrgentMessageConfigInputValues.ToList())
            {
                // A value is new when no stored row has its Id; otherwise its Entity Framework
                // state is set to Modified, unless it is already marked Deleted or sits in
                // deletedValues.
                if (!current.PlayerUrgentMessageConfigInputValues.Any(db => db.Id == messageItemValue.Id))
                {
                    messageItemValue.EntityState = EntityState.Added;
                    changes.Add(messageItemValue);
                }
                else if (messageItemValue.EntityState != EntityState.Deleted && !deletedValues.Contains(messageItemValue))
                {
                    context.Entry(messageItemValue).State = Microsoft.EntityFrameworkCore.EntityState.Modified;
                }
            }
        }
        else
        {
            // With no stored row, the root and every child are inserted as new.
            EntityState = EntityState.Added;
            changes.Add(this);

            foreach (PlayerUrgentMessageConfigsFontFamilies urgentMessageFontFamilies in PlayerUrgentMessageConfigsFontFamilies)
            {
                urgentMessageFontFamilies.EntityState = EntityState.Added;
                changes.Add(urgentMessageFontFamilies);
            }

            foreach (PlayerUrgentMessageConfigInputValue messageItemValue in PlayerUrgentMessageConfigInputValues)
            {
                messageItemValue.EntityState = EntityState.Added;
                changes.Add(messageItemValue);
            }
        }
    }
}
