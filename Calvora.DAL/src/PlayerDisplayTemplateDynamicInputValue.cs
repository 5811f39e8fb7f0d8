/*
 * Stores a value entered for one template input field of a player display template, with an
 * optional extra value and an optional file. Before it is tracked, it looks itself up by Id and
 * marks itself modified if a row exists or added if not, and in both cases it appends itself to
 * the change list.
 */
using Calvora.Common;
using Microsoft.EntityFrameworkCore;
using State = Calvora.Common.EntityState;

namespace Calvora.DAL.Entities;

public class PlayerDisplayTemplateDynamicInputValue : NorleTroEntity
{
	public long PlayerDisplayTemplateId { get; set; }
	public long InputFieldId { get; set; }
	public string InputValue { get; set; }
	public string ExtraInputValue { get; set; }
	public long? FileId { get; set; }

	#region Relations

	[RelatedEntity(RelationType.Requirement, "InputFieldId")]
	public TemplateInputField InputField { get; set; }

	[RelatedEntity(RelationType.Parent, "PlayerDisplayTemplateId")]
	public PlayerDisplayTemplate PlayerDisplayTemplate { get; set; }

	[RelatedEntity(RelationType.Requirement, "FileId")]
	public File File { get; set; }

	#endregion Relations

	#region CustomMethods
	public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
	{
		// Queries the database set rather than local tracking, so the choice between modified and
		// added rests on what is already stored.
		if (await context.PlayerDisplayTemplateDynamicInputValues.FirstOrDefaultAsync(m => m.Id == Id).ConfigureAwait(false) != null)
		{
			EntityState = State.Modified;
			changes.Add(this);
		}
		else
		{
			EntityState = State.Added;
			changes.Add(this);
		}
	}
	#endregion CustomMethods
}
