/*
 * Two repositories read and save weather cities and provinces. They fetch through an
 * IWeatherClient with the cancellation token, and they get and save through WeatherServices, to
 * which each constructor attaches a new GodIdentity. Every method passes its result straight
 * through: none sets EntityState or resets fields, unlike the single-message and urgent message
 * repositories.
 */
using Calvora.Api.Client;

using Calvora.Common;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Data.Weather;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.Data.Weather;

namespace Calvora.EvtaVel.Iclient.Core.Repositories
{
    public class WeatherCityRepository : BaseIClientRepository<WeatherCity>
    {
        private IWeatherClient _weatherClient;
        private WeatherServices _weatherServices;

        public WeatherCityRepository(IWeatherClient weatherClient, WeatherServices weatherServices, ICalvoraLogger logger = null) : base(logger)
        {
            this._weatherClient = weatherClient;
            this._weatherServices = weatherServices;

            this._weatherServices.AttachIdentity(new GodIdentity());
        }

        protected override async Task<IBaseEntity> _FetchAsync(object identifier, CancellationToken cancellationToken)
        {
            // Convert.ToInt64 turns the identifier into the id: "7" or a boxed 7 gives 7L, and
            // null gives 0.
            return await this._weatherClient.GetWeatherCityAsync(Convert.ToInt64(identifier),cancellationToken).ConfigureAwait(false);
        }

        protected override async Task<IBaseEntity> _GetAsync(object identifier, CancellationToken cancellationToken)
        {
            // The second argument is fixed at false, whereas the province lookup below takes only
            // the id.
            return await this._weatherServices.GetWeatherCityAsync(Convert.ToInt64(identifier), false).ConfigureAwait(false);
        }

        protected override async Task<SaveResult> _PersistAsync(IBaseEntity resource, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            // A resource that is not a WeatherCity throws InvalidCastException at the cast;
            // resourcesToDelete is forwarded as given.
            return await this._weatherServices.SaveWeatherCityAsync((WeatherCity) resource, resourcesToDelete).ConfigureAwait(false);
        }
    }

    public class WeatherProvinceRepository : BaseIClientRepository<WeatherProvince>
    {
        private IWeatherClient _weatherClient;
        private WeatherServices _weatherServices;

        public WeatherProvinceRepository(IWeatherClient weatherClient, WeatherServices weatherServices, ICalvoraLogger logger = null) : base(logger)
        {
            this._weatherClient = weatherClient;
            this._weatherServices = weatherServices;
            this._weatherServices.AttachIdentity(new GodIdentity());
        }

        protected override async Task<IBaseEntity> _FetchAsync(object identifier, CancellationToken cancellationToken)
        {
            return await this._weatherClient.GetWeatherProvinceAsync(Convert.ToInt64(identifier),cancellationToken).ConfigureAwait(false);
        }

        protected override async Task<IBaseEntity> _GetAsync(object identifier, CancellationToken cancellationToken)
        {
            return await this._weatherServices.GetWeatherProvinceAsync(Convert.ToInt64(identifier)).ConfigureAwait(false);
        }

        protected override async Task<SaveResult> _PersistAsync(IBaseEntity resource, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            // Same cast-and-forward save as for cities, here requiring a WeatherProvince.
            return await this._weatherServices.SaveWeatherProvinceAsync((WeatherProvince) resource, resourcesToDelete).ConfigureAwait(false);
        }
    }
}
