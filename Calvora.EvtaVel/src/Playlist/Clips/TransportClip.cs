/*
 * A transport clip holding filter and display settings for stop, trip and message data, with
 * RouteFilter rows as child entities. Every setting that shapes the fetched data is folded into
 * UniqueIdentifier. The four data-source properties each wrap that same identifier, so all of them
 * resolve to one shared data set. RefreshOnDateChange is false.
 */
using Calvora.Common;
using Calvora.EvtaVel.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;
using System.Linq;
using Calvora.EvtaVel.Data;

namespace Calvora.EvtaVel.Playlist.Clips
{
    [DataProviderInterface(typeof(ITransportClipDataProvider), PlaylistClipSubType.NoSubType, true)]
    [ClipType(PlaylistClipType.Transport)]
    public class TransportClip : Clip, IEntityWithRefreshRate, INumericalId
    {
        public static bool ValidateType(PlaylistClipType clipType, string? clipSubType = null) => clipType == PlaylistClipType.Transport;

        public TransportClip() : base(PlaylistClipType.Transport)
        {
        }

        public int RefreshRate { get; set; }
        public bool RefreshOnDateChange => false;


        public int NextTripsCount { get; set; }
        public short? NextGroupsCount { get; set; }
        public int MinutesBeforeNextTrips { get; set; }

        public int SortBy { get; set; }
        public bool ShowCancelledTrips { get; set; }

        /// <summary>
        /// Show skipped trips
        /// </summary>
        public bool ShowSkippedTrips { get; set; }

        public RealtimeConfiguration RealtimeConfiguration { get; set; }

        /// <summary>
        /// Defaults to true. Newtonsoft keeps initializer values when a property is missing from
        /// the JSON, so older payloads retrieve both messages and trips.
        /// </summary>
        public bool RetrieveMessages { get; set; } = true;

        public bool RetrieveTrips { get; set; } = true;

        public List<string> StopsFilters { get; set; } = new List<string>();


        [RelatedEntityList(RelationType.Component, nameof(Id))]
        public List<RouteFilter> RoutesFilters { get; set; } = new List<RouteFilter>();

        public int GroupBy { get; set; }

        public override bool UseData => true;

        /// <summary>
        /// The clip's one transport data feeds the four data sources of its template.
        /// </summary>
        [JsonIgnore]
        public TransportClipDataSource TransportStopsDataSource => new TransportClipDataSource(UniqueIdentifier);
        /// <summary>
        /// Each getter builds a new TransportClipDataSource on every access. None of the four is
        /// written to JSON.
        /// </summary>
        [JsonIgnore]
        public TransportClipDataSource TransportTripsDataSource => new TransportClipDataSource(UniqueIdentifier);
        [JsonIgnore]
        public TransportClipDataSource TransportTripsStopsDataSource => new TransportClipDataSource(UniqueIdentifier);
        [JsonIgnore]
        public TransportClipDataSource TransportMessagesDataSource => new TransportClipDataSource(UniqueIdentifier);

        /// <summary>
        /// Stops and route filters are sorted, so their list order does not affect the result.
        /// Flags appear as 1 or 0, and a null NextGroupsCount appears as 0. Example: provider 2,
        /// stops B and A, 5 minutes, 3 trips, sort 0, group 1, realtime 0, trips and messages on,
        /// other flags off, no routes gives "TransportData_2_A,B_5_3_0_1_0_0_0_1_1_0_".
        /// </summary>
        protected override string UniqueIdentifier => $"TransportData_{this.DataProviderId}_{string.Join(",", this.StopsFilters.OrderBy(c => c))}_{MinutesBeforeNextTrips}_{NextTripsCount}_{SortBy}_{GroupBy}_{(ShowCancelledTrips ? 1 : 0)}_{NextGroupsCount ?? 0}_{(int)this.RealtimeConfiguration}_{(RetrieveTrips ? 1 : 0)}_{(RetrieveMessages ? 1 : 0)}_{(ShowSkippedTrips ? 1 : 0)}_{string.Join(",", this.RoutesFilters.Select(r => $"{(int)r.FilterType}:{r.RouteId}:{r.DirectionId}").Order())}";

        long INumericalId.Id { get => this.Id; set => this.Id = value; }
    }
}
