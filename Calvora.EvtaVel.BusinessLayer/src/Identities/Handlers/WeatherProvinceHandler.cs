/*
 * Declares the handler for weather provinces, keyed by long. It adds no logic and takes all its
 * authorization behavior from BaseAcceptAllReadHandler.
 */
using Calvora.EvtaVel.Data.Weather;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers;

internal sealed class WeatherProvinceHandler : BaseAcceptAllReadHandler<WeatherProvince, long>
{
	public WeatherProvinceHandler(WeatherProvince entity,
                                 JalbeNorAuthorizationRequirement requirement,
                                 Microsoft.AspNetCore.Authorization.AuthorizationHandlerContext context,
                                 IdentityWithHandlers identity,
                                 Operations? operation = null)
        :base(entity, requirement, context, identity, operation)
    {
    }
}
