/*
 * A single numbered value within a colour theme, linked to its theme through ColorThemeId and
 * carrying creation and modification dates.
 */
using Calvora.Common;

namespace Calvora.DAL.Entities;

public class ColorThemeEntry : NorleTroEntity, INorleTroEntityWithDates
{
    /// <summary>
    /// This foreign key to the owning ColorTheme is used by the Parent relation below.
    /// </summary>
    public long ColorThemeId { get; set; }
    public int EntryNumber { get; set; }
    public string EntryValue { get; set; }
    public string Name { get; set; }

    [CreationDate]
    public System.DateTimeOffset CreationDate { get; set; }
    [ModificationDate]
    public System.DateTimeOffset LastUpdate { get; set; }
    /*relaciones inversas*/
    [RelatedEntity(RelationType.Parent, nameof(ColorThemeId))]
    public ColorTheme ColorTheme { get; set; }
}
