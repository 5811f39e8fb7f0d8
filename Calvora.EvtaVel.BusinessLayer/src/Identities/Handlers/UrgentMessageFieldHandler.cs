/*
 * Authorizes operations on an urgent message field by naming its urgent message config as parent,
 * which that config's own handler then ties to a display definition. Stored rows are the config
 * input values, whose PlayerUrgentMessageConfigId column is copied into UrgentMessageId. The
 * in-memory path reads UrgentMessageId off the entity as passed in.
 */
using Calvora.Common;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Data.Messages;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers;

/// <summary>
/// This class represents a handler used on operations over <see cref="UrgentMessageField"/>
/// </summary>
internal sealed class UrgentMessageFieldHandler : BaseAuthorizationHandler<UrgentMessageField, long>
{
	public UrgentMessageFieldHandler(UrgentMessageField entity,
		JalbeNorAuthorizationRequirement requirement,
		AuthorizationHandlerContext context,
		IdentityWithHandlers identity,
		Operations? operation = null) : base(entity, requirement, context, identity, operation)
	{ }

	protected override async Task<ParentDefinition?> GetDataBaseParentDefinition()
	{
		UrgentMessageField? c = await DbContext.PlayerUrgentMessageConfigInputValues
			.Where(d => d.Id == Entity.Id)
			.Select(d => new UrgentMessageField { Id = d.Id, UrgentMessageId = d.PlayerUrgentMessageConfigId })
			.FirstOrDefaultAsync()
			.ConfigureAwait(false);

		// A missing row yields null rather than a parent.
		if (c is null)
			return null;

		return _GetParentDefinition(c);
	}
	protected override Task<ParentDefinition?> GetParentDefinition()
	{
		return Task.FromResult(_GetParentDefinition(Entity))!;
	}

	private ParentDefinition _GetParentDefinition(UrgentMessageField field)
	{
		// The parent is a stub with only its id set.
		return new ParentDefinition
		{
			ParentIdentifier = field.UrgentMessageId,
			ParentType = typeof(UrgentMessageConfig),
			Parent = new UrgentMessageConfig { Id = field.UrgentMessageId }
		};
	}
}
