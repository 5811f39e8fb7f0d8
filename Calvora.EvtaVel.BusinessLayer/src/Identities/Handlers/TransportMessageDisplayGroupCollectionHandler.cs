using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Data.Transport;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers;

/// <summary>
/// This class represents a handler used on operations over <see cref="TransportMessageDisplayGroupCollection"/>
/// </summary>
internal sealed class TransportMessageDisplayGroupCollectionHandler : BaseAuthorizationHandler<TransportMessageDisplayGroupCollection, long>
{
	public TransportMessageDisplayGroupCollectionHandler(TransportMessageDisplayGroupCollection entity,
		JalbeNorAuthorizationRequirement requirement,
		AuthorizationHandlerContext context,
		IdentityWithHandlers identity,
		Operations? operation = null) : base(entity, requirement, context, identity, operation)
	{ }

	protected override async Task<ParentDefinition?> GetDataBaseParentDefinition()
	{
		// The stored data group id becomes the parent; when no row has this id, or the row has no
		// data group, null is returned rather than a parent.
		TransportMessageDisplayGroupCollection? d = await DbContext.TransportMessageDisplayGroupCollections
			.Where(d => d.Id == Entity.Id && d.DataGroupId != null)
			.Select(d => new TransportMessageDisplayGroupCollection { Id = d.Id, DataGroupId = d.DataGroupId!.Value })
			.FirstOrDefaultAsync()
			.ConfigureAwait(false);

		if (d is null)
			return null;

		return _GetParentDefinition(d);
	}
	protected override Task<ParentDefinition?> GetParentDefinition()
	{
		return Task.FromResult(_GetParentDefinition(Entity))!;
	}

	private ParentDefinition _GetParentDefinition(TransportMessageDisplayGroupCollection message)
	{
		// Both the in-memory and the database paths name a data group as parent, so these
		// collections sit directly under a data group.
		return new ParentDefinition
		{
			ParentIdentifier = message.DataGroupId,
			ParentType = typeof(DataGroup),
			Parent = new DataGroup { Id = message.DataGroupId }
		};
	}
}
