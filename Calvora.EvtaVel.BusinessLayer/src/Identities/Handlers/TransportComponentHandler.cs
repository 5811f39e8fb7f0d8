/*
 * Authorizes operations on a transport component by naming its display template link as parent.
 * The stored parent id is read from the component config row, whose DisplayTemplateId column is
 * copied into TemplateLinkId. The other path reads TemplateLinkId straight off the entity as
 * passed in, and both paths feed one private helper.
 */
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Transport;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers;

/// <summary>
/// This class represents a handler used on operations over <see cref="TransportComponent"/>
/// </summary>
internal sealed class TransportComponentHandler : BaseAuthorizationHandler<TransportComponent, long>
{
	public TransportComponentHandler(TransportComponent entity,
		JalbeNorAuthorizationRequirement requirement,
		AuthorizationHandlerContext context,
		IdentityWithHandlers identity,
		Operations? operation = null) : base(entity, requirement, context, identity, operation)
	{ }

	protected override async Task<ParentDefinition?> GetDataBaseParentDefinition()
	{
		TransportComponent? c = await DbContext.TransportComponentConfigs
			.Where(d => d.Id == Entity.Id)
			.Select(d => new TransportComponent
			{
				Id = d.Id,
				TemplateLinkId = d.DisplayTemplateId
			})
			.FirstOrDefaultAsync()
			.ConfigureAwait(false);

		// A missing row yields null rather than a parent definition.
		if (c is null)
			return null;

		return _GetParentDefinition(c);
	}
	protected override Task<ParentDefinition?> GetParentDefinition()
	{
		return Task.FromResult(_GetParentDefinition(Entity))!;
	}

	private ParentDefinition _GetParentDefinition(TransportComponent component)
	{
		// The parent is a stub that carries only its id.
		return new ParentDefinition
		{
			ParentIdentifier = component.TemplateLinkId,
			ParentType = typeof(DisplayTemplateLink),
			Parent = new DisplayTemplateLink { Id = component.TemplateLinkId }
		};
	}
}
