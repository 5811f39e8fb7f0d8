/*
 * Links a player urgent message config to a font family, identified by the pair of foreign keys.
 */
using Calvora.Common;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;

namespace Calvora.DAL.Entities;

public class PlayerUrgentMessageConfigsFontFamilies : LinkNorleTroEntity
{
	public long PlayerUrgentMessageConfigId { get; set; }
	public long FontFamilyId { get; set; }

	[RelatedEntity(RelationType.Parent, nameof(PlayerUrgentMessageConfigId))]
	public PlayerUrgentMessageConfig PlayerUrgentMessageConfig { get; set; }
	[RelatedEntity(RelationType.Requirement, nameof(FontFamilyId))]
	public FontFamily FontFamily { get; set; }


	/// <summary>
	/// The key joins both ids with an underscore; for example, config 12 and font 5 give "12_5".
	/// </summary>
	public override object GetIdentifier()
	{
		return $"{ PlayerUrgentMessageConfigId }_{ FontFamilyId }";
	}
}
