/*
 * Declares the handler for weather countries, keyed by long. It adds no logic and takes all its
 * authorization behavior from BaseAcceptAllReadHandler.
 */
namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers;

using Calvora.EvtaVel.Data.Weather;

internal sealed class WeatherCountryHandler : BaseAcceptAllReadHandler<WeatherCountry, long>
{
	public WeatherCountryHandler(WeatherCountry entity,
                                 JalbeNorAuthorizationRequirement requirement,
                                 Microsoft.AspNetCore.Authorization.AuthorizationHandlerContext context,
                                 IdentityWithHandlers identity,
                                 Operations? operation = null)
        :base(entity, requirement, context, identity, operation)
    {
    }
}
