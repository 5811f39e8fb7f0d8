/*
 * A named colour theme in an optional data group, with child entries and link rows. Before
 * tracking, it compares its entries with the stored ones. Stored entries missing from the incoming
 * set are marked Deleted, new ones Added, and shared ones Modified.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calvora.Common;
using Microsoft.EntityFrameworkCore;
using EntityState = Calvora.Common.EntityState;

namespace Calvora.DAL.Entities;

public class ColorTheme : NorleTroEntity, INorleTroEntityWithDates
{
    /// <summary>
    /// All three collections start empty, so the loops in BeforeTrackAsync can enumerate them
    /// without a null check.
    /// </summary>
    public ColorTheme()
    {
        ColorThemeEntries = new HashSet<ColorThemeEntry>();
        TemplateColorThemes = new HashSet<TemplateColorTheme>();
        PlayerDisplayModelColorThemes = new HashSet<PlayerDisplayTemplateColorTheme>();
    }

    public System.Guid Guid { get; set; }

    public long? DataGroupId { get; set; }
    public string Name { get; set; }

    [CreationDate]
    public System.DateTimeOffset CreationDate { get; set; }
    [ModificationDate]
    public System.DateTimeOffset LastUpdate { get; set; }

    /*relaciones inversas*/
    [RelatedEntity(RelationType.ParentContainer, nameof(DataGroupId))]
    public DataGroup DataGroup { get; set; }

    [RelatedEntityList(RelationType.Child, nameof(Id))]
    public ICollection<ColorThemeEntry> ColorThemeEntries { get; set; }

    [RelatedEntityList(RelationType.Child, nameof(Id))]
    public ICollection<TemplateColorTheme> TemplateColorThemes { get; set; }
    [RelatedEntityList(RelationType.Child, nameof(Id))]
    public ICollection<PlayerDisplayTemplateColorTheme> PlayerDisplayModelColorThemes { get; set; }

    public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
    {
        // The stored entries are loaded with the theme so the incoming and stored Id sets can be
        // compared.
        var existingEntity = await context.ColorThemes.Include(t => t.ColorThemeEntries).Where(m => m.Id == Id).FirstOrDefaultAsync().ConfigureAwait(false);
        if (existingEntity != null)
        {
            List<ColorThemeEntry> entities = new List<ColorThemeEntry>();
            // A stored entry whose Id matches no incoming entry is queued for deletion. For
            // example, stored Ids {1,2,3} and incoming {2,3,0} delete entry 1.
            foreach (ColorThemeEntry entry in existingEntity.ColorThemeEntries.Where(db => { return !ColorThemeEntries.Any(l => l.Id == db.Id); }))
            {
                entry.EntityState = EntityState.Deleted;
                changes.Add(entry);
                entities.Add(entry);
            }
            // The theme itself is marked Modified whenever a stored row exists, even if only its
            // entries changed.
            this.EntityState = EntityState.Modified;
            changes.Add(this);
            // ToList snapshots the collection before the loop starts. An incoming entry with no
            // stored match, such as Id 0 in the example, is queued as Added.
            foreach (ColorThemeEntry entry in ColorThemeEntries.ToList())
            {
                if (!existingEntity.ColorThemeEntries.Any(db => db.Id == entry.Id))
                {
                    entry.EntityState = EntityState.Added;
                    changes.Add(entry);
                    continue;
                }
                else if (!entities.Contains(entry))
                {
                    // Entries found in both sets are marked Modified on the EF context directly,
                    // not through the changes list.
                    context.Entry(entry).State = Microsoft.EntityFrameworkCore.EntityState.Modified;
                }
            }
        }
        else
        {
            // For a theme with no stored row, the theme and every entry are queued as Added.
            this.EntityState = EntityState.Added;
            changes.Add(this);
            foreach (ColorThemeEntry entry in ColorThemeEntries)
            {
                entry.EntityState = EntityState.Added;
                changes.Add(entry);
            }
        }
    }
}
