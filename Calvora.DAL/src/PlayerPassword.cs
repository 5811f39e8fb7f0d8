/*
 * Stores an identifier and a password value for a required player, along with creation and
 * last-update timestamps marked by attributes.
 */
using Calvora.Common;
namespace Calvora.DAL.Entities;

public class PlayerPassword : NorleTroEntity, INorleTroEntityWithDates
{
	#region Properties
	public long PlayerId { get; set; }
	public string Identifier { get; set; }
	public string Password { get; set; }
	[CreationDate]
	public DateTimeOffset CreationDate { get; set; }
	[ModificationDate]
	public DateTimeOffset LastUpdate { get; set; }

	#endregion Properties

	#region Relations
	[RelatedEntity(RelationType.Requirement, "PlayerId")]
	public Player Player { get; set; }

	#endregion Relations
}
