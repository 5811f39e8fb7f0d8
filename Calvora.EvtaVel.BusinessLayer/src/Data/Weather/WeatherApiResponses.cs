/*
 * Plain data classes with no logic: CurrentWeatherResponse pairs a WeatherLocation with a single
 * CurrentWeather reading, and ForecastResponse pairs one with a list of ForecastDay entries. Both
 * reading types describe their sky through a shared WeatherApiCondition, which holds a code and
 * its texts per language.
 */
namespace Calvora.Weather
{
    // Bodies of the weather API's /Current and /Forecast answers, as WeatherDataProvider reads them.

    public class WeatherLocation
    {
        public string Name { get; set; }
        public string TimezoneId { get; set; }
    }

    /// <summary>
    /// One localized text of a condition: Code names the language and Value is the day text.
    /// </summary>
    public class Language
    {
        public string Code { get; set; }
        public string Value { get; set; }
        /// <summary>
        /// The text for the night, when it differs from the day's.
        /// </summary>
        public string AltValue { get; set; }
    }

    public class WeatherApiCondition
    {
        public string Code { get; set; }
        /// <summary>
        /// Starts as an empty list, so a condition that never has languages assigned can be
        /// enumerated without a null check.
        /// </summary>
        public List<Language> Languages { get; set; } = [];
    }

    public class CurrentWeather
    {
        /// <summary>
        /// Carries its own UTC offset, unlike ForecastDay.Date.
        /// </summary>
        public DateTimeOffset LastUpdate { get; set; }
        public decimal TempC { get; set; }
        public decimal FeelslikeC { get; set; }
        public int Humidity { get; set; }
        public decimal VisibilityKm { get; set; }
        public int WindDegree { get; set; }
        public decimal WindKph { get; set; }
        public bool IsDay { get; set; }
        public WeatherApiCondition Condition { get; set; }
    }

    public class CurrentWeatherResponse
    {
        public WeatherLocation Location { get; set; }
        public CurrentWeather CurrentWeather { get; set; }
    }

    public class ForecastDay
    {
        /// <summary>
        /// A calendar date only, with no time or offset.
        /// </summary>
        public DateOnly Date { get; set; }
        public decimal MaxTempC { get; set; }
        public decimal MinTempC { get; set; }
        public decimal MaxHumidity { get; set; }
        public decimal MinHumidity { get; set; }
        public decimal MaxWindKph { get; set; }
        public decimal TotalPrecipMm { get; set; }
        public decimal TotalSnowMm { get; set; }
        public int RainProbability { get; set; }
        public WeatherApiCondition Condition { get; set; }
    }

    public class ForecastResponse
    {
        public WeatherLocation Location { get; set; }
        /// <summary>
        /// Starts as an empty list, so a forecast with no days assigned enumerates as empty rather
        /// than null.
        /// </summary>
        public List<ForecastDay> Days { get; set; } = [];
    }
}
