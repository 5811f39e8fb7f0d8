/*
 * Authorizes operations on a transport message display group by naming its display group
 * collection as parent. The stored collection id comes from a query that reads only the id and
 * that foreign key, while the other path takes the id from the entity as passed in. The named
 * collection has its own handler whose parent is a data group, so checks can climb from group to
 * collection to data group.
 */
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Data.Transport;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers;

/// <summary>
/// This class represents a handler used on operations over <see cref="TransportMessageDisplayGroup"/>
/// </summary>
internal sealed class TransportMessageDisplayGroupHandler : BaseAuthorizationHandler<TransportMessageDisplayGroup, long>
{
	public TransportMessageDisplayGroupHandler(TransportMessageDisplayGroup entity,
		JalbeNorAuthorizationRequirement requirement,
		AuthorizationHandlerContext context,
		IdentityWithHandlers identity,
		Operations? operation = null) : base(entity, requirement, context, identity, operation)
	{ }

	protected override async Task<ParentDefinition?> GetDataBaseParentDefinition()
	{
		TransportMessageDisplayGroup? d = await DbContext.TransportMessageDisplayGroups
			.Where(d => d.Id == Entity.Id)
			.Select(d => new TransportMessageDisplayGroup { Id = d.Id, TransportMessageDisplayGroupCollectionId = d.TransportMessageDisplayGroupCollectionId })
			.FirstOrDefaultAsync()
			.ConfigureAwait(false);

		// An id with no stored row gives null instead of a parent.
		if (d is null)
			return null;

		return _GetParentDefinition(d);
	}
	protected override Task<ParentDefinition?> GetParentDefinition()
	{
		return Task.FromResult(_GetParentDefinition(Entity))!;
	}

	private ParentDefinition _GetParentDefinition(TransportMessageDisplayGroup message)
	{
		return new ParentDefinition
		{
			ParentIdentifier = message.TransportMessageDisplayGroupCollectionId,
			ParentType = typeof(TransportMessageDisplayGroupCollection),
			Parent = new TransportMessageDisplayGroupCollection { Id = message.TransportMessageDisplayGroupCollectionId }
		};
	}
}
