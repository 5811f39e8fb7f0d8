/*
 * Fetches current conditions and a 14-day forecast for a clip's coordinates from a weather HTTP
 * API, reads both through the caching store with disk caching, and merges them into one
 * WeatherData with localized condition text and icon paths. Both public clip methods call the
 * private fetch routine, and they record the clip with the optional update tracker whether the
 * fetch succeeds, returns null or throws. The API base URL and an optional Host header are set
 * once in the constructor and shared by every request. Current data that is too old is dropped,
 * forecast days before the location's local today are removed, and null is returned when no
 * timezone or no data remains.
 */
using Calvora.Common;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Caching;
using Calvora.EvtaVel.BusinessLayer.Configuration;
using Calvora.EvtaVel.BusinessLayer.Scheduler;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Weather;
using Calvora.EvtaVel.Files;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.Weather;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System.Globalization;
using System.Text.Json;
using TimeZoneConverter;
using static Calvora.EvtaVel.Data.Weather.WeatherData;

namespace Calvora.EvtaVel.BusinessLayer.Data.Weather
{
    /// <summary>
    /// Serves weather clips through IWeatherClipDataProvider. Per-request state lives only in local
    /// variables, so concurrent calls share only the read-only fields below.
    /// </summary>
    [DataProviderDefinitionAttribute("WeatherDataProvider", "958bdc59-0ee6-413e-9ed4-34a8a2396082", true, Base = true)]
    public class WeatherDataProvider : BaseDataProvider, IWeatherClipDataProvider
    {
        /// <summary>
        /// The caching store.
        /// </summary>
        protected readonly ICachingStore cachingStore;

        /// <summary>
        /// The http client.
        /// </summary>
        private readonly HttpClient httpClient;

        /// <summary>
        /// The weather settings.
        /// </summary>
        private readonly WeatherSettings weatherSettings;

        /// <summary>
        /// The weather api URL base.
        /// </summary>
        private readonly string weatherApiUrl;

        /// <summary>
        /// The headers values.
        /// </summary>
        private readonly List<KeyValuePair<string, string>> headersValues = [];

        /// <summary>
        /// The filename provider.
        /// </summary>
        private readonly IFilenameProvider? filenameProvider;

        /// <summary>
        /// The update tracker.
        /// </summary>
        private readonly ExternalDataUpdateTracker? updateTracker;

        /// <summary>
        /// The path to GET weather.
        /// </summary>
        private const string GET_WEATHER_PATH = "/Current?lat={0}&lon={1}";

        /// <summary>
        /// The path to GET forecast.
        /// </summary>
        private const string GET_FORECAST_PATH = "/Forecast?lat={0}&lon={1}&days=14";

        /// <summary>
        /// Initializes a new instance of the <see cref="WeatherDataProvider" /> class.
        /// </summary>
        /// <param name="cachingStore">caching store.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="filenameProvider">The filename provider.</param>
        /// <param name="httpClient">The http client.</param>
        /// <param name="weatherSettings">The weather settings.</param>
        /// <param name="scheduler">The scheduler.</param>
        /// <param name="updateTracker">The update tracker.</param>
        public WeatherDataProvider(ICachingStore cachingStore, ICalvoraLogger? logger, IFilenameProvider filenameProvider, HttpClient httpClient, IOptions<WeatherSettings> weatherSettings, Calvora.Common.Scheduler.IScheduler? scheduler = null, ExternalDataUpdateTracker? updateTracker = null) : base(logger, scheduler)
        {
            // The caching store is passed to every GetFileStreamAsync call, each with its own
            // freshness window.
            this.cachingStore = cachingStore;
            this.httpClient = httpClient;
            this.weatherSettings = weatherSettings.Value;
            // Only a null internal URL falls back to the public one. For example, with an internal
            // URL set, every request goes to that base instead of WeatherApiUrl.
            weatherApiUrl = this.weatherSettings.WeatherApiInternalUrl ?? this.weatherSettings.WeatherApiUrl;
            // When an internal host name is configured, it is sent as the Host header on both
            // requests, so calls to the internal URL still carry that host name.
            if (!string.IsNullOrEmpty(this.weatherSettings.WeatherApiInternalHost))
            {
                headersValues.Add(new KeyValuePair<string, string>("Host", this.weatherSettings.WeatherApiInternalHost));
            }

            // The icon path step dereferences this provider without a null check, so callers must
            // supply one.
            this.filenameProvider = filenameProvider;
            // May be null, in which case clip fetches are simply not recorded.
            this.updateTracker = updateTracker;
        }

        /// <summary>
        /// Gets the configuration fields.
        /// </summary>
        /// <returns>The configuration fields.</returns>
        public static IEnumerable<ConfigurationField> GetConfigurationFields()
        {
            // Weather providers expose no per-instance configuration fields.
            return [];
        }

        /// <summary>
        /// Sets the base data provider configuration values.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="serviceProvider">The service provider.</param>
        public static void SetBaseDataProviderConfigurationValues(DataProviderConfiguration configuration, IServiceProvider serviceProvider)
        {
            // Settings are looked up as IOptions<WeatherSettings> first and as a plain
            // registration second. If neither is registered, the null-forgiving access below
            // throws.
            WeatherSettings? weatherSettings = serviceProvider.GetService<IOptions<WeatherSettings>>()?.Value ?? serviceProvider.GetService<WeatherSettings>();
            // Publishes only the public WeatherApiUrl under the key "WeatherApiUrl". The internal
            // URL and host are never exposed here.
            configuration.ConfigurationValues.Add(new DataProviderConfigurationValue()
            {
                Key = nameof(weatherSettings.WeatherApiUrl),
                Value = weatherSettings!.WeatherApiUrl,
            });
        }

        /// <summary>
        /// Gets the datas for clip asynchronous.
        /// </summary>
        /// <param name="clip">The clip.</param>
        /// <param name="serviceProvider">The service provider.</param>
        /// <returns>The data.</returns>
        public async Task<List<WeatherData>?> GetDatasForClipAsync(WeatherClip clip, IServiceProvider serviceProvider)
        {
            // The try/finally makes the tracker record the clip even when the fetch throws. The
            // exception still reaches the caller.
            try
            {
                // Holds at most one entry. When the fetch returns null, callers get an empty list
                // rather than null.
                List<WeatherData> datas = [];
                var fetchedWeatherData = await GetWeatherForClipAsync(clip).ConfigureAwait(false);
                if (fetchedWeatherData != null)
                {
                    datas.Add(fetchedWeatherData);
                }
                return datas;
            }
            finally
            {
                // Runs after a result, a null result or an exception alike.
                updateTracker?.AddOrUpdate(clip);
            }
        }

        /// <summary>
        /// Gets the data for clip asynchronous.
        /// </summary>
        /// <param name="clip">The clip.</param>
        /// <param name="serviceProvider">The service provider.</param>
        /// <returns>The data.</returns>
        public async Task<WeatherData?> GetDataForClipAsync(WeatherClip clip, IServiceProvider serviceProvider)
        {
            try
            {
                // A null result from the fetch (no timezone or no data) is passed straight through
                // to the caller.
                return await GetWeatherForClipAsync(clip).ConfigureAwait(false);
            }
            finally
            {
                updateTracker?.AddOrUpdate(clip);
            }
        }

        /// <summary>
        /// Gets the weather for city asynchronous.
        /// </summary>
        /// <param name="clip">The clip.</param>
        /// <returns>The data.</returns>
        private async Task<WeatherData?> GetWeatherForClipAsync(WeatherClip clip)
        {
            // Coordinates are formatted with the invariant culture so the decimal separator is
            // always a dot. For example, 48.85 and 2.35 give "/Current?lat=48.85&lon=2.35"
            // appended to the base URL.
            var currentWeatherUrl = weatherApiUrl + string.Format(GET_WEATHER_PATH, clip.Latitude.ToString(NumberFormatInfo.InvariantInfo), clip.Longitude.ToString(NumberFormatInfo.InvariantInfo));
            var forecastUrl = weatherApiUrl + string.Format(GET_FORECAST_PATH, clip.Latitude.ToString(NumberFormatInfo.InvariantInfo), clip.Longitude.ToString(NumberFormatInfo.InvariantInfo));

            // Declared outside the try so the finally block can dispose whichever responses were
            // actually obtained.
            StreamWithStatus? currentResponse = null;
            StreamWithStatus? forecastResponse = null;
            try
            {
                // Both requests start before either is awaited, so they run concurrently. Current
                // weather uses a 14-minute cache window and the forecast a 239-minute one, each
                // with a 20-second timeout.
                var tasks = new[]
                {
                    CachingStoreUtils.GetFileStreamAsync(currentWeatherUrl, cachingStore, this.httpClient, this.logger, TimeSpan.FromMinutes(14), timeout: TimeSpan.FromSeconds(20), headerParams: this.headersValues, cachingDestination: CachingDestination.Disk),
                    CachingStoreUtils.GetFileStreamAsync(forecastUrl, cachingStore, this.httpClient, this.logger, TimeSpan.FromMinutes(239), timeout: TimeSpan.FromSeconds(20), headerParams: this.headersValues, cachingDestination: CachingDestination.Disk)
                };

                // If either task faults, WhenAll rethrows before any Result is read. Both
                // responses then stay null, and the exception leaves this method.
                await Task.WhenAll(tasks).ConfigureAwait(false);

                // Reading Result cannot block here because WhenAll has already completed both
                // tasks.
                currentResponse = tasks[0].Result;
                forecastResponse = tasks[1].Result;

                // A response without a stream yields null for that part only, so the other part
                // can still produce a result.
                CurrentWeatherResponse? weatherResponse = currentResponse.Stream != null ? await JsonSerializer.DeserializeAsync<CurrentWeatherResponse>(currentResponse.Stream).ConfigureAwait(false) : null;
                ForecastResponse? weatherForecastResponse = forecastResponse.Stream != null ? await JsonSerializer.DeserializeAsync<ForecastResponse>(forecastResponse.Stream).ConfigureAwait(false) : null;

                // Checking if the current weather is outdated. If data is more than 4 hours older, it's too chaotic and should not be used.
                if (weatherResponse != null && DateTime.UtcNow - weatherResponse.CurrentWeather.LastUpdate > TimeSpan.FromHours(4))
                {
                    logger?.Log(LogLevel.Warning, "Discarding current weather because it's outdated");
                    // Once cleared, the timezone, location name and LastUpdate below come from the
                    // forecast response or the local clock instead.
                    weatherResponse = null;
                }

                TimeZoneInfo? timeZone = null;
                // The current response's timezone id is preferred and the forecast's is used
                // otherwise. TZConvert accepts both IANA and Windows ids.
                if ((weatherResponse?.Location?.TimezoneId ?? weatherForecastResponse?.Location?.TimezoneId) != null)
                {
                    timeZone = TZConvert.GetTimeZoneInfo(weatherResponse?.Location?.TimezoneId ?? weatherForecastResponse?.Location?.TimezoneId);
                }

                // Without a timezone, forecast dates cannot be given UTC offsets, so nothing is
                // returned even when data exists.
                if (timeZone == null)
                {
                    logger?.Log(LogLevel.Warning, "Skipping weather update because timezone is not available");
                    return null;
                }

                // Remove old dates
                if (weatherForecastResponse != null)
                {
                    // "Today" is computed in the location's local time, not the server's. For
                    // example, at 23:30 UTC a location at UTC+2 is already at 01:30 the next day,
                    // so the previous date is filtered out.
                    DateTime currentTime = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, timeZone);
                    var today = DateOnly.FromDateTime(currentTime.Date);
                    weatherForecastResponse.Days = weatherForecastResponse.Days.Where(d => d.Date >= today).ToList();
                }

                // Null is returned only when current weather is missing and no forecast days
                // remain. Either source alone is enough to continue.
                if (weatherResponse == null && !(weatherForecastResponse?.Days.Any() ?? false))
                {
                    logger?.Log(LogLevel.Warning, "Skipping weather update because no data is available");
                    return null;
                }

                // LastUpdate falls back to the current local time when current weather was missing
                // or discarded as outdated.
                WeatherData result = new()
                {
                    CityName = clip.FriendlyName,
                    LocationName = weatherResponse?.Location?.Name ?? weatherForecastResponse?.Location?.Name ?? string.Empty,
                    Latitude = clip.Latitude,
                    Longitude = clip.Longitude,
                    LastUpdate = weatherResponse?.CurrentWeather?.LastUpdate ?? DateTimeOffset.Now
                };

                if (weatherResponse != null)
                {
                    // WindSpeed uses Math.Round's default round-half-to-even mode, so 12.5 kph
                    // becomes 12 and 13.5 becomes 14.
                    result.CurrentWeather = new CurrentWeatherCondition()
                    {
                        LastUpdate = weatherResponse.CurrentWeather.LastUpdate,
                        Humidity = weatherResponse.CurrentWeather.Humidity,
                        FeelsLikeTemperature = weatherResponse.CurrentWeather.FeelslikeC,
                        Temperature = weatherResponse.CurrentWeather.TempC,
                        Visibility = weatherResponse.CurrentWeather.VisibilityKm,
                        WindDirection = weatherResponse.CurrentWeather.WindDegree,
                        WindSpeed = (int)Math.Round(weatherResponse.CurrentWeather.WindKph),
                        Condition = GetWeatherCondition(weatherResponse.CurrentWeather.Condition.Code, weatherResponse.CurrentWeather.IsDay, weatherResponse.CurrentWeather.Condition.Languages)
                    };
                }

                // Days is always non-null, and stays empty when there is no forecast.
                result.Days = new List<DayForecast>();
                if (weatherForecastResponse != null)
                {
                    foreach (var day in weatherForecastResponse.Days)
                    {
                        // Midnight of each forecast date is used to look up the zone's offset.
                        // Each day therefore carries the offset in effect on that date, which can
                        // differ across a daylight-saving change.
                        DateTime dt = new DateTime(day.Date.Year, day.Date.Month, day.Date.Day);

                        // Daily conditions always take the day wording and icons, because isDay is
                        // passed as true.
                        var dayForecast = new DayForecast
                        {
                            Date = new DateTimeOffset(day.Date.Year, day.Date.Month, day.Date.Day, 0, 0, 0, timeZone.GetUtcOffset(dt)),
                            MaxHumidity = (int)Math.Round(day.MaxHumidity),
                            MaxTemperature = day.MaxTempC,
                            MaxWindSpeed = (int)Math.Round(day.MaxWindKph),
                            MinHumidity = (int)Math.Round(day.MinHumidity),
                            MinTemperature = day.MinTempC,
                            Precipitation = day.TotalPrecipMm,
                            PrecipitationProbability = day.RainProbability,
                            PrecipitationRain = day.TotalPrecipMm,
                            PrecipitationSnow = day.TotalSnowMm,
                            Condition = GetWeatherCondition(day.Condition.Code, true, day.Condition.Languages)
                        };

                        result.Days.Add(dayForecast);
                    }
                }

                // Update the weather icon paths on the result itself.
                string iplayerPath = filenameProvider!.GetIplayerPath();

                if (result != null)
                {
                    // CurrentWeather is set only when weatherResponse is non-null, so the
                    // null-forgiving use of weatherResponse for the day/night flag relies on that.
                    string? iconCode = result.CurrentWeather?.Condition?.IconCode;
                    if (iconCode != null)
                    {
                        result.CurrentWeather!.Condition!.IconPath = GetIconPath(iconCode, 1, weatherResponse!.CurrentWeather.IsDay);
                    }

                    foreach (var day in result.Days)
                    {
                        // Forecast icons always come from the day folder, matching the day wording
                        // chosen for their text.
                        iconCode = day.Condition?.IconCode;
                        if (iconCode != null)
                        {
                            day.Condition!.IconPath = GetIconPath(iconCode, 1, true);
                        }
                    }
                }

                // The icon helper below is a local function that captures iplayerPath, which is
                // computed above.
                return result;

                // Gets the full path of the icon. The icon set ID selects one of several icon sets with the same icons but a slightly different look.
                string GetIconPath(string iconCode, int iconSetId, bool isDay)
                {
                    // No separator is inserted after iplayerPath, so it must end with one. For
                    // example, icon code "abc" at night with set 1 gives
                    // "{iplayerPath}styles/Weather/1/night/abc.svg".
                    return $"{iplayerPath}styles/Weather/{iconSetId}/{(isDay ? "day" : "night")}/{iconCode}.svg";
                }
            }
            finally
            {
                // Null-conditional because a faulted WhenAll leaves both responses unassigned.
                // Disposing here also covers the early null returns.
                currentResponse?.Dispose();
                forecastResponse?.Dispose();
            }
        }

        /// <summary>
        /// Gets the weather condition.
        /// </summary>
        /// <param name="code">The code.</param>
        /// <param name="isDay">Whether it's day.</param>
        /// <param name="languages">The languages.</param>
        /// <returns>The weather condition.</returns>
        private static WeatherData.WeatherCondition GetWeatherCondition(string code, bool isDay, List<Language> languages)
        {
            // The raw API condition code is used directly as the icon file name.
            var condition = new WeatherData.WeatherCondition
            {
                IconCode = code
            };
            // For each of the five languages, the first entry with a matching code wins. At night
            // its AltValue is used when present, and Value otherwise. A language missing from the
            // list leaves that field null.
            condition.ConditionEn = languages.FirstOrDefault(l => l.Code == "en") is Language enLang ? (!isDay && enLang.AltValue != null ? enLang.AltValue : enLang.Value) : null;
            condition.ConditionFr = languages.FirstOrDefault(l => l.Code == "fr") is Language frLang ? (!isDay && frLang.AltValue != null ? frLang.AltValue : frLang.Value) : null;
            condition.ConditionDe = languages.FirstOrDefault(l => l.Code == "de") is Language deLang ? (!isDay && deLang.AltValue != null ? deLang.AltValue : deLang.Value) : null;
            condition.ConditionEs = languages.FirstOrDefault(l => l.Code == "es") is Language esLang ? (!isDay && esLang.AltValue != null ? esLang.AltValue : esLang.Value) : null;
            condition.ConditionIt = languages.FirstOrDefault(l => l.Code == "it") is Language itLang ? (!isDay && itLang.AltValue != null ? itLang.AltValue : itLang.Value) : null;
            return condition;
        }
    }
}
