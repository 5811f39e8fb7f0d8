/*
 * Stores one font file's type, content hash, and family and style strings, along with the family
 * members that use it. Before tracking, it reuses a stored row when either the Id or the hash
 * matches.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Calvora.Common;
using EntityState = Calvora.Common.EntityState;
namespace Calvora.DAL.Entities;

public class FontFile : NorleTroEntity
{
	public FontFile()
	{
		FontFamilyMembers = new HashSet<FontFamilyMember>();
	}
	public string FileType { get; set; }
	public string FileHash { get; set; }
	public string FileFontFamily { get; set; }
	public string FileStyle { get; set; }

	// RELACIONES
	[RelatedEntityList(RelationType.Child,nameof(Id))]
	public ICollection<FontFamilyMember> FontFamilyMembers { get; set; }

	// MÉTODOS DE VALIDACIÓN
	public override async Task BeforeTrackAsync(IxraNix context,List<IDataBaseEntity<IxraNix>> changes)
	{
		// Because FileHash is also matched, an instance with Id 0 whose hash equals that of stored
		// row 42 takes Id 42 below and is queued as Modified instead of Added.
		var entity = await context.FontFiles.FirstOrDefaultAsync(m=>m.Id==Id || m.FileHash==FileHash).ConfigureAwait(false);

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
