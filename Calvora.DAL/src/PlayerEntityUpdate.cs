/*
 * Records a player's link to an entity update and when it was last changed, with the player as
 * parent and the entity update as a required relation.
 */
using Calvora.Common;
namespace Calvora.DAL.Entities;

public class PlayerEntityUpdate : NorleTroEntity
{

	#region Properties
	public long PlayerId { get; set; }
	public long EntityUpdateId { get; set; }
	[ModificationDate]
	public DateTimeOffset LastUpdate { get; set; }

	#endregion Properties

	#region Relations
	[RelatedEntity(RelationType.Parent, "PlayerId")]
	public Player Player { get; set; }

	[RelatedEntity(RelationType.Requirement, "EntityUpdateId")]
	public EntityUpdate EntityUpdate { get; set; }

	#endregion Relations
}
