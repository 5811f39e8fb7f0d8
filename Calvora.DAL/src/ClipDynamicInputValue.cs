/*
 * Holds one input value, an optional extra value and an optional file reference, each tied through
 * foreign keys to an input field and a playlist element. Before tracking, it looks up a stored row
 * with the same Id and marks itself Modified or Added.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calvora.Common;
using Microsoft.EntityFrameworkCore;
using EntityState = Calvora.Common.EntityState;

namespace Calvora.DAL.Entities;

public class ClipDynamicInputValue : NorleTroEntity
{
    public long InputFieldId { get; set; }
    public long PlaylistElementId { get; set; }
    public string InputValue { get; set; }
    public string ExtraInputValue { get; set; }
    public long? FileId { get; set; }

    [RelatedEntity(RelationType.Parent, nameof(InputFieldId))]
    public TemplateInputField InputField { get; set; }

    [RelatedEntity(RelationType.Parent, nameof(PlaylistElementId))]
    public PlaylistElement PlaylistElement { get; set; }

    [RelatedEntity(RelationType.Parent, nameof(FileId))]
    public File File { get; set; }

    public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
    {
        // The lookup only decides the state. Every call adds this entity to changes exactly once,
        // whichever branch runs.
        var existingEntity = await context.ClipDynamicInputValues.Where(m => m.Id == Id).FirstOrDefaultAsync().ConfigureAwait(false);
        if (existingEntity != null)
        {
            EntityState = EntityState.Modified;
            changes.Add(this);
        }
        else
        {
            EntityState = EntityState.Added;
            changes.Add(this);
        }
    }
}
