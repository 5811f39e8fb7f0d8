/*
 * Defines a font family that may belong to a group account, since GroupAccountId is nullable. It
 * also holds the child link collections that tie it to its members and to directory entries,
 * message items, templates, playlist elements, player display templates and urgent message
 * configs. BeforeTrackAsync decides, before the instance is tracked, whether it updates a stored
 * row or inserts a new one, and adds it to the caller's change list in both cases.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Calvora.Common;
using EntityState = Calvora.Common.EntityState;
namespace Calvora.DAL.Entities;

public class FontFamily : NorleTroEntity
{
	/// <summary>
	/// All seven child collections start as empty sets, so a new instance can be filled or iterated
	/// without null checks.
	/// </summary>
	public FontFamily()
	{
		FontFamilyMembers = new HashSet<FontFamilyMember>();
		DirectoryEntriesFontFamilies = new HashSet<DirectoryEntriesFontFamilies>();
		MessageItemFontFamilies = new HashSet<MessageItemFontFamilies>();
		TemplatesFontFamilies = new HashSet<TemplatesFontFamilies>();
		PlaylistElementsFontFamilies = new HashSet<PlaylistElementsFontFamilies>();
		PlayerDisplayTemplatesFontFamilies = new HashSet<PlayerDisplayTemplatesFontFamilies>();
		PlayerUrgentMessageConfigsFontFamilies = new HashSet<PlayerUrgentMessageConfigsFontFamilies>();
	}
	public long? GroupAccountId { get; set; }
	public string Name { get; set; }
	public byte Inheritable { get; set; }
	[ModificationDate]public DateTimeOffset DateUpdate { get; set; }

	// RELACIONES
	[RelatedEntity(RelationType.ParentContainer,nameof(GroupAccountId))]
	public GroupAccount GroupAccount { get; set; }
	[RelatedEntityList(RelationType.Child,nameof(Id))]
	public ICollection<FontFamilyMember> FontFamilyMembers { get; set; }
	[RelatedEntityList(RelationType.Child,nameof(Id))]
	public ICollection<DirectoryEntriesFontFamilies> DirectoryEntriesFontFamilies { get; set; }
	[RelatedEntityList(RelationType.Child,nameof(Id))]
	public ICollection<MessageItemFontFamilies> MessageItemFontFamilies { get; set; }
	[RelatedEntityList(RelationType.Child,nameof(Id))]
	public ICollection<TemplatesFontFamilies> TemplatesFontFamilies { get; set; }
	[RelatedEntityList(RelationType.Child,nameof(Id))]
	public ICollection<PlaylistElementsFontFamilies> PlaylistElementsFontFamilies { get; set; }
	[RelatedEntityList(RelationType.Child,nameof(Id))]
	public ICollection<PlayerDisplayTemplatesFontFamilies> PlayerDisplayTemplatesFontFamilies { get; set; }
	[RelatedEntityList(RelationType.Child,nameof(Id))]
	public ICollection<PlayerUrgentMessageConfigsFontFamilies> PlayerUrgentMessageConfigsFontFamilies { get; set; }

	// MÉTODOS DE VALIDACIÓN
	public override async Task BeforeTrackAsync(IxraNix context,List<IDataBaseEntity<IxraNix>> changes)
	{
		// The lookup matches only on Id, so a row with that Id makes this an update and an Id with
		// no stored row makes it an insert.
		var entity = await context.FontFamilies.FirstOrDefaultAsync(m=>m.Id==Id).ConfigureAwait(false);

		if(entity!=null)
		{
			// The instance is detached from the context before its state is reset. Id is then
			// copied from the loaded row, which here is the same value because the match was on
			// Id.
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
