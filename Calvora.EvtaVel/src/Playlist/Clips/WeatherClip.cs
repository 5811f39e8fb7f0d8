/*
 * A weather clip located by decimal coordinates and a friendly name. Its identifier combines all
 * three, so clips with equal coordinates and name share data. The refresh rate is fixed at 900 and
 * cannot be set, and date changes do not trigger a refresh.
 */
using Calvora.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Calvora.EvtaVel.Data;

namespace Calvora.EvtaVel.Playlist.Clips
{
    [DataProviderInterface(typeof(IWeatherClipDataProvider))]
    [ClipType(PlaylistClipType.Weather)]
    public class WeatherClip : Clip, IEntityWithRefreshRate, INumericalId
    {
        public static bool ValidateType(PlaylistClipType clipType, string? clipSubType = null) => clipType == PlaylistClipType.Weather;
        public override bool UseData => true;

        /// <summary>
        /// Invariant culture keeps a dot as the decimal separator, so 38.72 stays "38.72" whatever
        /// the server culture is.
        /// </summary>
        protected override string UniqueIdentifier => $"Weather_{this.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture)}_{this.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture)}_{this.FriendlyName}";
         public WeatherClip() : base(PlaylistClipType.Weather)
         {
         }


        public string FriendlyName { get; set; }
        /// <summary>
        /// This field was deprecated. It is recommended to use Longitude and Latitude directly. Still here for retro compatibility
        /// </summary>
        public string RawLocation { get; set; }

        public decimal Latitude { get; set; }
        public decimal Longitude { get; set; }
        public int RefreshRate => 900;
        public bool RefreshOnDateChange => false;

        long INumericalId.Id { get => this.Id; set => this.Id = value; }
    }
}
