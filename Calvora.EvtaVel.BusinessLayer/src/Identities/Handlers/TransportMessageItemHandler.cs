/*
 * Authorizes operations on a transport message item by naming its message collection as parent.
 * One path reads the collection id from the stored row, selecting only the id and that key, and
 * the other reads it off the entity as passed in; both build the result in one helper. The
 * collection's own handler picks a data group parent when its data group id is positive and an
 * account group otherwise.
 */
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Data.Transport;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers;

/// <summary>
/// This class represents a handler used on operations over <see cref="TransportMessageItem"/>
/// </summary>
internal sealed class TransportMessageItemHandler : BaseAuthorizationHandler<TransportMessageItem, long>
{
	public TransportMessageItemHandler(TransportMessageItem entity,
		JalbeNorAuthorizationRequirement requirement,
		AuthorizationHandlerContext context,
		IdentityWithHandlers identity,
		Operations? operation = null) : base(entity, requirement, context, identity, operation)
	{ }

	protected override async Task<ParentDefinition?> GetDataBaseParentDefinition()
	{
		TransportMessageItem? d = await DbContext.TransportMessageItems
			.Where(d => d.Id == Entity.Id)
			.Select(d => new TransportMessageItem { Id = d.Id, TransportMessageCollectionId = d.TransportMessageCollectionId })
			.FirstOrDefaultAsync()
			.ConfigureAwait(false);

		// No matching row gives null, not a parent.
		if (d is null)
			return null;

		return _GetParentDefinition(d);
	}
	protected override Task<ParentDefinition?> GetParentDefinition()
	{
		return Task.FromResult(_GetParentDefinition(Entity))!;
	}

	private ParentDefinition _GetParentDefinition(TransportMessageItem message)
	{
		return new ParentDefinition
		{
			ParentIdentifier = message.TransportMessageCollectionId,
			ParentType = typeof(TransportMessageCollection),
			Parent = new TransportMessageCollection { Id = message.TransportMessageCollectionId }
		};
	}
}
