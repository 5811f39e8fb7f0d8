using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Data.Transport;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers;

/// <summary>
/// This class represents a handler used on operations over <see cref="TransportMessageCollection"/>
/// </summary>
internal sealed class TransportMessageCollectionHandler : BaseAuthorizationHandler<TransportMessageCollection, long>
{
	public TransportMessageCollectionHandler(TransportMessageCollection entity,
		JalbeNorAuthorizationRequirement requirement,
		AuthorizationHandlerContext context,
		IdentityWithHandlers identity,
		Operations? operation = null) : base(entity, requirement, context, identity, operation)
	{ }

	protected override async Task<ParentDefinition?> GetDataBaseParentDefinition()
	{
		// Null group ids in the database become 0, which the parent rule below treats as having no
		// data group.
		TransportMessageCollection? d = await DbContext.TransportMessageCollections
			.Where(d => d.Id == Entity.Id)
			.Select(d => new TransportMessageCollection { Id = d.Id, AccountGroupId = d.AccountGroupId ?? 0, DataGroupId = d.DataGroupId ?? 0 })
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

	private ParentDefinition _GetParentDefinition(TransportMessageCollection messageCollection)
	{
		ParentDefinition parent;

		// Any positive data group id makes the data group the parent; zero or less falls back to
		// the account group. ParentIdentifier holds the id of the chosen parent.
		// Example: DataGroupId 7 gives a DataGroup parent with id 7.
		if (messageCollection.DataGroupId > 0)
		{
			parent = new ParentDefinition
			{
				ParentIdentifier = messageCollection.DataGroupId,
				ParentType = typeof(DataGroup),
				Parent = new DataGroup { Id = messageCollection.DataGroupId }
			};
		}
		else
		{
			parent = new ParentDefinition
			{
				ParentIdentifier = messageCollection.AccountGroupId,
				ParentType = typeof(AccountGroup),
				Parent = new AccountGroup { Id = messageCollection.AccountGroupId }
			};
		}

		return parent;
	}
}
