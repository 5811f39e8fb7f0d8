/*
 * Authorizes operations on a thresholds configuration threshold by naming its thresholds
 * configuration as parent and by consulting an access graph first. The stored parent id comes from
 * a query that reads only the id and the configuration id. The other path reads it off the entity
 * as passed in, and both paths build the result in one helper. Validation asks the access graph
 * and defers to the base only when that check neither grants nor stops.
 */
using Calvora.Common;
using Calvora.EvtaVel.Alerts;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers;

/// <summary>
/// This class represents a handler used on operations over <see cref="ThresholdsConfigurationThreshold"/>
/// </summary>
internal sealed class ThresholdsConfigurationThresholdHandler : BaseAuthorizationHandler<ThresholdsConfigurationThreshold, long>
{
	public ThresholdsConfigurationThresholdHandler(ThresholdsConfigurationThreshold entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context,
		IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
	{
	}

	protected override async Task<ParentDefinition?> GetDataBaseParentDefinition()
	{
		ThresholdsConfigurationThreshold? t = await DbContext.ThresholdsConfigurationThresholds
			.Where(d => d.Id == Entity.Id)
			.Select(d => new ThresholdsConfigurationThreshold { Id = d.Id, ThresholdsConfigurationId = d.ThresholdsConfigurationId })
			.FirstOrDefaultAsync()
			.ConfigureAwait(false);

		// When no stored row has this id, null is returned instead of a parent.
		if (t is null)
			return null;

		return _GetParentDefinition(t);
	}

	protected override Task<ParentDefinition?> GetParentDefinition()
	{
		return Task.FromResult(_GetParentDefinition(Entity))!;
	}
	private ParentDefinition _GetParentDefinition(ThresholdsConfigurationThreshold entry)
	{
		return new ParentDefinition
		{
			ParentIdentifier = entry.ThresholdsConfigurationId,
			ParentType = typeof(ThresholdsConfiguration),
			Parent = new ThresholdsConfiguration { Id = entry.ThresholdsConfigurationId }
		};
	}

	public override Task<bool> ValidateAsync()
	{
		AuthorizationResult result = BaseIdentity.ValidateResourceWithAccessGraph(AccessGraph, Entity.Id, typeof(ThresholdsConfigurationThreshold), Operation);

		// Example: StopProcessing true with Result false denies outright, Result true grants, and
		// both false fall through to the base check.
		if (result.StopProcessing || result.Result)
			return Task.FromResult(result.Result);

		return base.ValidateAsync();
	}
}
