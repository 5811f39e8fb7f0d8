/*
 * Covers the weather endpoints: one parameterless read of the weather data, plus a read and a save
 * for each of cities, provinces and countries. All of them are relative paths handed to the
 * inherited Get or Post helper.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Calvora.Common;
using Calvora.EvtaVel.Data.Weather;

namespace Calvora.Api.Client
{
    public class WeatherClient : ApiClientBase, IWeatherClient
    {
        public WeatherClient(string baseUrl, HttpClient httpClient) : base(baseUrl, httpClient) { }

        /// <summary>
        /// Takes no filter, so the request is always the bare api/weather path.
        /// </summary>
        public Task<WeatherData> GetWeatherDataAsync(CancellationToken cancellationToken = default) => Get<WeatherData>($"api/weather", cancellationToken);
        public Task<WeatherCity> GetWeatherCityAsync(long id, CancellationToken cancellationToken = default) => Get<WeatherCity>($"api/weather/cities/{id}", cancellationToken);
        /// <summary>
        /// Posts the whole city to the plural collection path and returns a SaveResult, and
        /// provinces and countries follow the same pattern.
        /// </summary>
        public Task<SaveResult> SaveWeatherCityAsync(WeatherCity city, CancellationToken cancellationToken = default) => Post<SaveResult>($"api/weather/cities", city, cancellationToken);
        public Task<WeatherProvince> GetWeatherProvinceAsync(long id, CancellationToken cancellationToken = default) => Get<WeatherProvince>($"api/weather/provinces/{id}", cancellationToken);
        public Task<SaveResult> SaveWeatherProvinceAsync(WeatherProvince province, CancellationToken cancellationToken = default) => Post<SaveResult>($"api/weather/provinces", province, cancellationToken);
        public Task<WeatherCountry> GetWeatherCountryAsync(long id, CancellationToken cancellationToken = default) => Get<WeatherCountry>($"api/weather/countries/{id}", cancellationToken);
        public Task<SaveResult> SaveWeatherCountryAsync(WeatherCountry country, CancellationToken cancellationToken = default) => Post<SaveResult>($"api/weather/countries", country, cancellationToken);
    }
}
