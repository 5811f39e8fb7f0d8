using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Data.Weather;
using Microsoft.AspNetCore.Authorization;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers;

/// <summary>
/// This class represents a handler used on operations over <see cref="WeatherCity"/>
/// </summary>
internal sealed class WeatherCityHandler : BaseAcceptAllReadHandler<WeatherCity, long>
{
	/// <summary>
	/// Unlike the other handlers, this one overrides no parent lookup or validation; all behaviour
	/// comes from BaseAcceptAllReadHandler.
	/// </summary>
	public WeatherCityHandler(WeatherCity entity,
		JalbeNorAuthorizationRequirement requirement,
		AuthorizationHandlerContext context,
		IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
	{ }
}
