/*
 * Builds a GTFS-realtime feed in memory with one trip update, one vehicle position and one alert,
 * writes it with protobuf-net and reads it back. The checks cover values that were set and what
 * unset fields turn into after decoding: enum defaults, null messages, and ShouldSerialize flags
 * that report whether an optional field was present.
 */
using System.IO;
using ProtoBuf;
using TransitRealtime;
using Xunit;

namespace Program.Tests.TransitRealtime
{
    public class FeedMessageTests
    {
        [Fact]
        public void DecodesTripUpdateVehiclePositionAndAlert()
        {
            // Only the timestamp is set; incrementality is left unset and is expected to decode as
            // FullDataset.
            var feed = new FeedMessage { Header = new FeedHeader { Timestamp = 1700000000 } };
            // DirectionId is set to 0 on purpose: the decoded check expects it to be reported as
            // present, unlike the second trip, which never sets it.
            var tripUpdate = new TripUpdate { Trip = new TripDescriptor { TripId = "T1", DirectionId = 0, schedule_relationship = TripDescriptor.ScheduleRelationship.Canceled }, Timestamp = 1700000010 };
            // Only Arrival is given, so Departure is expected to decode as null.
            tripUpdate.StopTimeUpdates.Add(new TripUpdate.StopTimeUpdate { StopSequence = 3, StopId = "S3", Arrival = new TripUpdate.StopTimeEvent { Delay = 120 }, schedule_relationship = TripUpdate.StopTimeUpdate.ScheduleRelationship.SKIPPED });
            feed.Entities.Add(new FeedEntity { TripUpdate = tripUpdate });
            // 50.5 and 14.25 are exact in binary floating point, since 14.25 is 57/4, so the float
            // equality check after the round trip is exact.
            feed.Entities.Add(new FeedEntity { Vehicle = new VehiclePosition { Trip = new TripDescriptor { TripId = "T2" }, Position = new Position { Latitude = 50.5f, Longitude = 14.25f }, Vehicle = new VehicleDescriptor { Id = "V7", wheelchair_accessible = VehicleDescriptor.WheelchairAccessible.WHEELCHAIR_ACCESSIBLE }, Timestamp = 1700000020 } });
            // HeaderText has to exist before a translation is added to it further down; effect is
            // left unset.
            var alert = new Alert { cause = Alert.Cause.STRIKE, HeaderText = new TranslatedString() };
            alert.ActivePeriods.Add(new TimeRange { Start = 1000, End = 2000 });
            alert.InformedEntities.Add(new EntitySelector { RouteId = "R1" });
            alert.HeaderText.Translations.Add(new TranslatedString.Translation { Text = "Strike", Language = "en" });
            feed.Entities.Add(new FeedEntity { Alert = alert });

            var stream = new MemoryStream();
            Serializer.Serialize(stream, feed);
            // Serialize leaves the stream at its end, so without this rewind Deserialize would
            // find no data to read.
            stream.Position = 0;
            var decoded = Serializer.Deserialize<FeedMessage>(stream);

            // The UL suffix makes the expected value a ulong, the same type as the timestamp.
            Assert.Equal(1700000000UL, decoded.Header.Timestamp);
            Assert.Equal(FeedHeader.Incrementality.FullDataset, decoded.Header.incrementality);
            // Entities come back in the order they were added, so indexes 0, 1 and 2 are the trip
            // update, vehicle position and alert.
            var tu = decoded.Entities[0].TripUpdate;
            Assert.Equal("T1", tu.Trip.TripId);
            Assert.True(tu.Trip.ShouldSerializeDirectionId());
            Assert.Equal(TripDescriptor.ScheduleRelationship.Canceled, tu.Trip.schedule_relationship);
            Assert.Equal(3U, tu.StopTimeUpdates[0].StopSequence);
            Assert.Equal(120, tu.StopTimeUpdates[0].Arrival.Delay);
            Assert.Null(tu.StopTimeUpdates[0].Departure);
            Assert.Equal(TripUpdate.StopTimeUpdate.ScheduleRelationship.SKIPPED, tu.StopTimeUpdates[0].schedule_relationship);
            var vp = decoded.Entities[1].Vehicle;
            Assert.Null(decoded.Entities[1].TripUpdate);
            Assert.Equal("T2", vp.Trip.TripId);
            Assert.False(vp.Trip.ShouldSerializeDirectionId());
            Assert.Equal(14.25f, vp.Position.Longitude);
            Assert.Equal(VehicleDescriptor.WheelchairAccessible.WHEELCHAIR_ACCESSIBLE, vp.Vehicle.wheelchair_accessible);
            // CurrentStatus was never set and is expected to decode as IN_TRANSIT_TO.
            Assert.Equal(VehiclePosition.VehicleStopStatus.IN_TRANSIT_TO, vp.CurrentStatus);
            var decodedAlert = decoded.Entities[2].Alert;
            Assert.Equal(Alert.Cause.STRIKE, decodedAlert.cause);
            Assert.Equal(Alert.Effect.UNKNOWN_EFFECT, decodedAlert.effect);
            Assert.Equal(2000UL, decodedAlert.ActivePeriods[0].End);
            Assert.Equal("R1", decodedAlert.InformedEntities[0].RouteId);
            // RouteType was never set, so it is expected to be reported as absent.
            Assert.False(decodedAlert.InformedEntities[0].ShouldSerializeRouteType());
            Assert.Equal("en", decodedAlert.HeaderText.Translations[0].Language);
            // No description was given, so DescriptionText is expected to be null.
            Assert.Null(decodedAlert.DescriptionText);
        }
    }
}
