/*
 * Holds one value entered for a template input field of a player urgent message config: text,
 * extra text and an optional file. Before tracking, an entity with no state set looks up its Id
 * and marks itself Modified if the row exists, or Added otherwise, adding itself to changes.
 */
using Calvora.Common;
using EntityState = Calvora.Common.EntityState;
using Microsoft.EntityFrameworkCore;

namespace Calvora.DAL.Entities;

public class PlayerUrgentMessageConfigInputValue : NorleTroEntity
{
	public long PlayerUrgentMessageConfigId { get; set; }
	
	public long InputValueFieldId { get; set; }
	
	public string InputValue { get; set; }
	
	public string ExtraInputValue { get; set; }
	
	public long? FileId { get; set; }
	
	[RelatedEntity(RelationType.Requirement, nameof(InputValueFieldId))]
	
	public TemplateInputField InputValueField { get; set; }
	[RelatedEntity(RelationType.Parent, nameof(PlayerUrgentMessageConfigId))]
	public PlayerUrgentMessageConfig PlayerUrgentMessageConfig { get; set; }
	[RelatedEntity(RelationType.Requirement, nameof(FileId))]
	public File File { get; set; }
	
	
	public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
	{
		// A state already set by the caller is kept, and the entity is not added to changes here.
		if (EntityState == default)
		{
			var item = await context.PlayerUrgentMessageConfigInputValues.Where(m => m.Id == Id).FirstOrDefaultAsync().ConfigureAwait(false);
			if (item != null)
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
}
