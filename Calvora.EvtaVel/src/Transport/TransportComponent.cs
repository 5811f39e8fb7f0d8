/*
 * Configures a transport template component that filters by stops and routes and holds opening and
 * closing settings around trips. GetDataAsync wraps the component in a TransportComponentData that
 * keeps a reference to it, so the data's identifier reads the component's current settings, while
 * LastUpdate is copied only once. Both identifiers follow one layout, with stops and routes
 * sorted. Route and stop filter entities point back to the component through TransportComponentId.
 */
using Calvora.EvtaVel.Data;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Calvora.Common;
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Files;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Attributes;
using System.Linq;

namespace Calvora.EvtaVel.Transport
{
    [DataProviderInterface(typeof(ITransportComponentDataProvider), PlaylistClipSubType.NoSubType, false)]
    [ComponentType(TemplateComponentTypes.Transport)]
    public class TransportComponent : TemplateComponentConfiguration
    {
        /// <summary>
        /// Validates if the type is of TransportComponent
        /// </summary>
        /// <param name="compType">The type to validate</param>
        /// <returns>Returns true if the component is a TransporComponent; otherwise, false.</returns>
        public static bool ValidateType(string compType)
        {
            // Uses the same case-sensitive Enum.TryParse check as the other components: only
            // "Transport" or its numeric value passes, and null returns false.
            return System.Enum.TryParse(compType, out TemplateComponentTypes type) &&
                type == TemplateComponentTypes.Transport;
        }

        /// <summary>
        /// The stops to filter the information
        /// </summary>
        public List<string> StopsFilters { get; set; } = [];

        /// <summary>
        /// Each route filter adds FilterType:RouteId:DirectionId to the identifier; DirectionName
        /// does not, so renaming a direction leaves the identifier unchanged.
        /// </summary>
        public List<TransportComponentRouteFilter> RoutesFilters { get; set; } = [];

        public bool UseServiceDay { get; set; } = true;

        public TransportComponent()
        {
            ComponentType = TemplateComponentTypes.Transport;
        }

        public bool CloseDisplayWhenNoTrips { get; set; }

        /// <summary>
        /// Minutes before the next trip to open
        /// </summary>
        [Range(0, 480)]
        public int BeforeNextTrips { get; set; }

        /// <summary>
        /// Minutes after the last trip to close
        /// </summary>
        [Range(0, 480)]
        public int AfterLastTrips { get; set; }

        /// <summary>
        /// Gets or sets the latest time before service_day rolls over at midnight to close the display.
        /// </summary>
        public TimeSpan? EndAllowedClosingTime { get; set; }

        /// <summary>
        /// Gets or sets the earliest time to open display.
        /// </summary>
        public TimeSpan? StartAllowedClosingTime { get; set; }

        public int Threshold { get; set; }


        public override bool UseData => true;

        [RelatedEntity(RelationType.Requirement, true)]
        public TransportComponentData Data { get; set; }

        /// <summary>
        /// Returns an already completed task holding data tied to this instance. Because the data
        /// keeps a reference, later edits to StopsFilters or other settings show up in its
        /// identifier but not in its LastUpdate.
        /// </summary>
        public override Task<IDatasourceData> GetDataAsync(IFilenameProvider filenameProvider)
        {
            TransportComponentData data = new(this);

            return Task.FromResult<IDatasourceData>(data);
        }

        /// <summary>
        /// Stops and route entries are sorted before joining, so ["B","A"] and ["A","B"] both give
        /// "A,B"; duplicates are kept. Route 12 with no direction and a FilterType whose value is 1
        /// appears as "1:12:". Null TimeSpans print as empty text, and flags print as True or
        /// False.
        /// </summary>
        public override string UniqueIdentifier =>
            $"ExternalService_{nameof(TransportComponentData)}_{DataProviderId}_{string.Join(",", StopsFilters.OrderBy(c => c))}_{CloseDisplayWhenNoTrips}_{BeforeNextTrips}_{AfterLastTrips}_{string.Join(",", RoutesFilters.Select(r => $"{(int)r.FilterType}:{r.RouteId}:{r.DirectionId}").Order())}_{(UseServiceDay)}_{Threshold}_{StartAllowedClosingTime}_{EndAllowedClosingTime}";
    }

    public class TransportComponentData : BaseDatasourceData
    {
        public TransportComponent Component;

        /// <summary>
        /// Throws NullReferenceException when component is null, because LastUpdate is read
        /// straight from it.
        /// </summary>
        public TransportComponentData(TransportComponent component)
        {
            Component = component;
            LastUpdate = component.LastUpdate;
        }

        /// <summary>
        /// The constructor leaves these at their default values, and nothing here sets them.
        /// </summary>
        public DateTimeOffset ScheduleStartTime { get; set; }
        public DateTimeOffset ScheduleEndTime { get; set; }
        public bool HasActiveTrips { get; set; }
        public int NextTripIn { get; set; }

        /// <summary>
        /// Reads every value through Component, so it gives the same string as
        /// Component.UniqueIdentifier.
        /// </summary>
        public override string UniqueIdentifier =>
            $"ExternalService_{nameof(TransportComponentData)}_{Component.DataProviderId}_{string.Join(",", Component.StopsFilters.OrderBy(c => c))}_{Component.CloseDisplayWhenNoTrips}_{Component.BeforeNextTrips}_{Component.AfterLastTrips}_{string.Join(",", Component.RoutesFilters.Select(r => $"{(int)r.FilterType}:{r.RouteId}:{r.DirectionId}").Order())}_{(Component.UseServiceDay)}_{Component.Threshold}_{Component.StartAllowedClosingTime}_{Component.EndAllowedClosingTime}";

        /// <summary>
        /// Reports no entities in use, returning a new empty dictionary on each call.
        /// </summary>
        public override IDictionary<string, ICollection<object>> GetEntitiesInUse()
        {
            return new Dictionary<string, ICollection<object>>();
        }
    }

    public class TransportComponentRouteFilter : BaseEntity
    {
        /// <summary>
        /// Required rejects a null, empty or whitespace-only route id, and the id is 255 characters
        /// at most.
        /// </summary>
        [Required, StringLength(255)]
        public string RouteId { get; set; }

        /// <summary>
        /// Can be null, then only for matching route_id
        /// </summary>
        public byte? DirectionId { get; set; }

        public string DirectionName { get; set; }

        public RouteFilterType FilterType { get; set; }

        public long TransportComponentId { get; set; }

        [RelatedEntity(RelationType.Requirement, "TransportComponentId")]
        public TransportComponent TransportComponent { get; set; }
    }

    public class TransportComponentStopFilter : BaseEntity
    {
        public string Stopkey { get; set; }

        public long TransportComponentId { get; set; }

        [RelatedEntity(RelationType.Requirement, "TransportComponentId")]
        public TransportComponent TransportComponent { get; set; }

        /// <summary>
        /// A null Stopkey gives just "TransportComponentStopFilter_", because string concatenation
        /// treats null as empty.
        /// </summary>
        public override string ToString()
        {
            return "TransportComponentStopFilter_" + this.Stopkey;
        }
    }
}
