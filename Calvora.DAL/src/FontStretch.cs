/*
 * Holds a font stretch value and name, with the family members that reference it. BeforeTrackAsync
 * marks it Modified when its Id already exists, otherwise Added.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Calvora.Common;
using EntityState = Calvora.Common.EntityState;
namespace Calvora.DAL.Entities;

public class FontStretch : NorleTroEntity
{
	public FontStretch()
	{
		FontFamilyMembers = new HashSet<FontFamilyMember>();
	}
	public string Value { get; set; }
	public string Name { get; set; }

	// RELACIONES
	[RelatedEntityList(RelationType.Child,nameof(Id))]
	public ICollection<FontFamilyMember> FontFamilyMembers { get; set; }

	// MÉTODOS DE VALIDACIÓN
	public override async Task BeforeTrackAsync(IxraNix context,List<IDataBaseEntity<IxraNix>> changes)
	{
		// Value and Name are not compared, so an existing stretch with the same Value under
		// another Id is not reused.
		var entity = await context.FontStretchs.FirstOrDefaultAsync(m=>m.Id==Id).ConfigureAwait(false);

		if(entity!=null)
		{
			context.Detach(this);
			Id = entity.Id;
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
