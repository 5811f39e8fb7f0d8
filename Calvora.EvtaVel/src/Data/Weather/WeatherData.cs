/*
 * Holds one location's weather: current conditions and a list of daily forecasts, with localized
 * weekday names, Fahrenheit figures derived from stored Celsius values and a key built from
 * coordinates and city. The nested types are plain data, and their F properties all go through the
 * shared ConvertCelsiusToFahrenheit.
 */
using Calvora.Common;
using System.Globalization;

namespace Calvora.EvtaVel.Data.Weather;

public class WeatherData : BaseDatasourceData
{
    #region Properties
    public decimal Latitude { get; set; }
    public decimal Longitude { get; set; }
    public string CityName { get; set; } = string.Empty;
    public string LocationName { get; set; } = string.Empty;
    public CurrentWeatherCondition CurrentWeather { get; set; }
	/// <summary>
	/// Not initialized, so it is null until assigned.
	/// </summary>
	public List<DayForecast> Days { get; set; }
	/// <summary>
	/// Invariant culture keeps '.' as the decimal separator whatever the thread culture, and
	/// decimals keep their scale, so 45.50 and -73.6 with city 'X' give 'Weather_45.50_-73.6_X'.
	/// </summary>
	public override string UniqueIdentifier => $"Weather_{Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture)}_{Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture)}_{CityName}";
    #endregion

    public class CurrentWeatherCondition
    {
        /// <summary>
        /// Day names come from LastUpdate's weekday in its own offset, and a CultureInfo is created
        /// on every read.
        /// </summary>
        public string Day => new CultureInfo("en-US").DateTimeFormat.GetDayName(LastUpdate.DayOfWeek);
        public string DayFr => new CultureInfo("fr-CA").DateTimeFormat.GetDayName(LastUpdate.DayOfWeek);
        public string DayDe => new CultureInfo("de-DE").DateTimeFormat.GetDayName(LastUpdate.DayOfWeek);
        public string DayEs => new CultureInfo("es-ES").DateTimeFormat.GetDayName(LastUpdate.DayOfWeek);
        public string DayIt => new CultureInfo("it-IT").DateTimeFormat.GetDayName(LastUpdate.DayOfWeek);

        public decimal Temperature { get; set; }
        /// <summary>
        /// Computed on each read, so only the Celsius values need storing or setting.
        /// </summary>
        public decimal TemperatureF => ConvertCelsiusToFahrenheit(Temperature);
        public decimal FeelsLikeTemperature { get; set; }
        public decimal FeelsLikeTemperatureF => ConvertCelsiusToFahrenheit(FeelsLikeTemperature);
        public long ConditionId { get; set; }
        public WeatherCondition Condition { get; set; }
        public int Humidity { get; set; }
        public int WindSpeed { get; set; }
        public int WindDirection { get; set; }
        public decimal Dewpoint { get; set; }
        public decimal DewpointF => ConvertCelsiusToFahrenheit(Dewpoint);
        public decimal Visibility { get; set; }
        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }
    }

    /// <summary>
    /// One forecast day; its names and Fahrenheit values derive from Date and the Celsius fields,
    /// as in the current conditions.
    /// </summary>
    public class DayForecast
    {
        public string Day => new CultureInfo("en-US").DateTimeFormat.GetDayName(Date.DayOfWeek);
        public string DayFr => new CultureInfo("fr-CA").DateTimeFormat.GetDayName(Date.DayOfWeek);
        public string DayDe => new CultureInfo("de-de").DateTimeFormat.GetDayName(Date.DayOfWeek);
        public string DayEs => new CultureInfo("es-ES").DateTimeFormat.GetDayName(Date.DayOfWeek);
        public string DayIt => new CultureInfo("it-it").DateTimeFormat.GetDayName(Date.DayOfWeek);
        public WeatherCondition Condition { get; set; }
        public decimal MaxTemperature { get; set; }
        public decimal MaxTemperatureF => ConvertCelsiusToFahrenheit(MaxTemperature);
        public decimal MinTemperature { get; set; }
        public decimal MinTemperatureF => ConvertCelsiusToFahrenheit(MinTemperature);
        public decimal Precipitation { get; set; }
        public decimal PrecipitationRain { get; set; }
        public decimal PrecipitationSnow { get; set; }
        public int PrecipitationProbability { get; set; }
        public int MaxHumidity { get; set; }
        public int MinHumidity { get; set; }
        public int MaxWindSpeed { get; set; }
        public DateTimeOffset Date { get; set; }
    }

    /// <summary>
    /// Condition text in five languages, plus an icon code of at most 20 characters and a path.
    /// </summary>
    public class WeatherCondition
    {
        #region Properties
        public string ConditionFr { get; set; }
        public string ConditionEn { get; set; }
        public string ConditionDe { get; set; }
        public string ConditionEs { get; set; }
        public string ConditionIt { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(20)]
        public string IconCode { get; set; }
        public string IconPath { get; set; }
        #endregion
    }

    /// <summary>
    /// 1.8 converts to exactly 1.8 as a decimal, so 20 gives 68 and -40 gives -40.
    /// </summary>
    public static decimal ConvertCelsiusToFahrenheit(decimal celsius)
    {
        return (decimal)1.8 * celsius + 32;
    }

    /// <summary>
    /// Returns a new empty dictionary on each call, reporting no entities in use.
    /// </summary>
    public override IDictionary<string, ICollection<object>> GetEntitiesInUse()
    {
        return new Dictionary<string, ICollection<object>>();
    }
}
