/*
 * Links one font family to a font file together with a style, weight and stretch, all held as
 * foreign keys. Its BeforeTrackAsync follows the same pattern as the other font entities: an Id
 * found in FontFamilyMembers makes the instance an update, otherwise an insert, and either way it
 * is appended to changes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Calvora.Common;
using EntityState = Calvora.Common.EntityState;
namespace Calvora.DAL.Entities;

public class FontFamilyMember : NorleTroEntity
{
	public long FontFamilyId { get; set; }
	public long FontFileId { get; set; }
	public long FontStyleId { get; set; }
	public long FontWeightId { get; set; }
	public long FontStretchId { get; set; }

	// RELACIONES
	[RelatedEntity(RelationType.Parent,nameof(FontFamilyId))]
	public FontFamily FontFamily { get; set; }
	[RelatedEntity(RelationType.Requirement,nameof(FontFileId))]
	public FontFile FontFile { get; set; }
	[RelatedEntity(RelationType.Requirement,nameof(FontStretchId))]
	public FontStretch FontStretch { get; set; }
	[RelatedEntity(RelationType.Requirement,nameof(FontStyleId))]
	public FontStyle FontStyle { get; set; }
	[RelatedEntity(RelationType.Requirement,nameof(FontWeightId))]
	public FontWeight FontWeight { get; set; }

	// MÉTODOS DE VALIDACIÓN
	public override async Task BeforeTrackAsync(IxraNix context,List<IDataBaseEntity<IxraNix>> changes)
	{
		// Only Id is compared. Two instances with identical family, file, style, weight and
		// stretch but distinct unstored Ids are both queued as Added.
		var entity = await context.FontFamilyMembers.FirstOrDefaultAsync(m=>m.Id==Id).ConfigureAwait(false);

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
