/*
 * Authorizes operations on an urgent message config by naming its display definition as parent.
 * The stored display id is read from the player urgent message config rows, selecting only the id
 * and the display id, while the in-memory path takes DisplayId from the entity as passed in. Both
 * paths go through one helper that builds a parent stub holding only the id.
 */
using Calvora.Common;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Data.Messages;
using Calvora.EvtaVel.Display;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers;

/// <summary>
/// This class represents a handler used on operations over <see cref="UrgentMessageConfig"/>
/// </summary>
internal sealed class UrgentMessageConfigHandler : BaseAuthorizationHandler<UrgentMessageConfig, long>
{
	public UrgentMessageConfigHandler(UrgentMessageConfig entity,
		JalbeNorAuthorizationRequirement requirement,
		AuthorizationHandlerContext context,
		IdentityWithHandlers identity,
		Operations? operation = null) : base(entity, requirement, context, identity, operation)
	{ }

	protected override async Task<ParentDefinition?> GetDataBaseParentDefinition()
	{
		UrgentMessageConfig? c = await DbContext.PlayerUrgentMessageConfigs
			.Where(d => d.Id == Entity.Id)
			.Select(d => new UrgentMessageConfig { Id = d.Id, DisplayId = d.DisplayId })
			.FirstOrDefaultAsync()
			.ConfigureAwait(false);

		// When no row has this id, null is returned instead of a parent definition.
		if (c is null)
			return null;

		return _GetParentDefinition(c);
	}
	protected override Task<ParentDefinition?> GetParentDefinition()
	{
		return Task.FromResult(_GetParentDefinition(Entity))!;
	}

	private ParentDefinition _GetParentDefinition(UrgentMessageConfig urgentMessage)
	{
		return new ParentDefinition
		{
			ParentIdentifier = urgentMessage.DisplayId,
			ParentType = typeof(DisplayDefinition),
			Parent = new DisplayDefinition { Id = urgentMessage.DisplayId }
		};
	}
}
