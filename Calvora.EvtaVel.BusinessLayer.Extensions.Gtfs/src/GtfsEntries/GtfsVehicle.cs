/*
 * Plain holder for one vehicle's identity, position, bearing, odometer, speed and timestamp, plus
 * stop status, congestion, occupancy and wheelchair enums; it computes and validates nothing.
 */
namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries
{
    public class GtfsVehicle
    {
        public string? Id { get; set; }
        public string? Label { get; set; }
        public string? LicencePlate { get; set; }
        public float Latitude { get; set; }
        public float Longitude { get; set; }
        public float Bearing { get; set; }
        public double Odometer { get; set; }
        public float Speed { get; set; }
        public DateTime Timestamp { get; set; }
        public VehicleStopStatus Status { get; set; }
        public CongestionLevel CongestionLevel { get; set; }
        public OccupancyStatus OccupancyStatus { get; set; }
        public WheelchairAccessible WheelchairAccessible { get; set; }
    }
}
