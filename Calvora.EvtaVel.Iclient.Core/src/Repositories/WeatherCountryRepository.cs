/*
 * Handles weather countries through the base repository's hooks. Fetching reads from the remote
 * weather client. Getting reads from the local weather services. Persisting saves through those
 * same services. Each identifier is converted to Int64 before it is used.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Calvora.Api.Client;
using Calvora.Common;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Data.Weather;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.Data.Weather;

namespace Calvora.EvtaVel.Iclient.Core.Repositories;

public class WeatherCountryRepository : BaseIClientRepository<WeatherCountry>
{
    private IWeatherClient             _weatherClient;
    private WeatherServices            _weatherServices;

    public WeatherCountryRepository(IWeatherClient weatherClient, WeatherServices weatherServices, ICalvoraLogger logger = null)
        : base(logger)
    {
        _weatherClient = weatherClient;
        _weatherServices = weatherServices;
        // Every service call made by this repository then runs under this identity.
        _weatherServices.AttachIdentity(new GodIdentity());
    }

    protected override async Task<IBaseEntity> _FetchAsync(object identifier, CancellationToken cancellationToken)
    {
        // Convert.ToInt64 turns the string "42" into 42 but throws for the string "abc".
        return await _weatherClient.GetWeatherCountryAsync(Convert.ToInt64(identifier), cancellationToken).ConfigureAwait(false);
    }

    protected override async Task<IBaseEntity> _GetAsync(object identifier, CancellationToken cancellationToken)
    {
        return await _weatherServices.GetWeatherCountryAsync(Convert.ToInt64(identifier)).ConfigureAwait(false);
    }

    protected override async Task<SaveResult> _PersistAsync(IBaseEntity resource, IEnumerable<IBaseEntity> resourcesToDelete = null)
    {
        // The cast throws if the resource is not a WeatherCountry. resourcesToDelete is passed on
        // unchanged, even when it is null.
        return await _weatherServices.SaveWeatherCountryAsync((WeatherCountry)resource, resourcesToDelete).ConfigureAwait(false);
    }
}
