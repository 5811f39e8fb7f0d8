/*
 * Protocol buffer contracts that protobuf-net uses to read and write GTFS-realtime feeds. A
 * FeedMessage holds one FeedHeader and a list of FeedEntity items, and each entity may carry a
 * TripUpdate, a VehiclePosition or an Alert. These share the TripDescriptor, VehicleDescriptor,
 * Position and TranslatedString messages. On the wire only the ProtoMember numbers identify
 * fields, so the declaration order is free, but changing a number breaks reading of existing
 * feeds. An absent scalar keeps its initializer or its type's zero, and an absent message reads as
 * null; only DirectionId and RouteType track presence separately.
 */
namespace TransitRealtime {

  // GTFS-realtime messages (transit_realtime package of gtfs-realtime.proto), with the fields the
  // feed readers use. Field numbers follow the public specification.

  [global::ProtoBuf.ProtoContract()]
  public class FeedMessage {
    [global::ProtoBuf.ProtoMember(1, Name = @"header", IsRequired = true)]
    public FeedHeader Header { get; set; }

    /// <summary>
    /// The list is get-only and initialised, so it is never null, and protobuf-net appends each
    /// repeated entity field it reads to it.
    /// </summary>
    [global::ProtoBuf.ProtoMember(2, Name = @"entity")]
    public global::System.Collections.Generic.List<FeedEntity> Entities { get; } = new global::System.Collections.Generic.List<FeedEntity>();
  }

  [global::ProtoBuf.ProtoContract()]
  public class FeedHeader {
    /// <summary>
    /// With no Name given, protobuf-net uses the member name, which already matches the .proto
    /// field. The DefaultValue and the initializer make an absent field read as FullDataset, and
    /// FullDataset is not written out.
    /// </summary>
    [global::ProtoBuf.ProtoMember(2)]
    [global::System.ComponentModel.DefaultValue(Incrementality.FullDataset)]
    public Incrementality incrementality { get; set; } = Incrementality.FullDataset;

    /// <summary>
    /// Posix time of the feed's creation.
    /// </summary>
    [global::ProtoBuf.ProtoMember(3, Name = @"timestamp")]
    public ulong Timestamp { get; set; }

    [global::ProtoBuf.ProtoContract()]
    public enum Incrementality {
      /// <summary>
      /// ProtoEnum names give the .proto spelling for these PascalCase members; the wire carries
      /// only the number.
      /// </summary>
      [global::ProtoBuf.ProtoEnum(Name = @"FULL_DATASET")]
      FullDataset = 0,
      [global::ProtoBuf.ProtoEnum(Name = @"DIFFERENTIAL")]
      Differential = 1,
    }
  }

  [global::ProtoBuf.ProtoContract()]
  public class FeedEntity {
    /// <summary>
    /// Each payload is null when its field is absent, so a reader must check which of the three an
    /// entity carries.
    /// </summary>
    [global::ProtoBuf.ProtoMember(3, Name = @"trip_update")]
    public TripUpdate TripUpdate { get; set; }

    [global::ProtoBuf.ProtoMember(4, Name = @"vehicle")]
    public VehiclePosition Vehicle { get; set; }

    [global::ProtoBuf.ProtoMember(5, Name = @"alert")]
    public Alert Alert { get; set; }
  }

  [global::ProtoBuf.ProtoContract()]
  public class TripUpdate {
    [global::ProtoBuf.ProtoMember(1, Name = @"trip", IsRequired = true)]
    public TripDescriptor Trip { get; set; }

    [global::ProtoBuf.ProtoMember(3, Name = @"vehicle")]
    public VehicleDescriptor Vehicle { get; set; }

    /// <summary>
    /// Field 2 is declared after field 3; the order of members in the class does not affect the
    /// wire format.
    /// </summary>
    [global::ProtoBuf.ProtoMember(2, Name = @"stop_time_update")]
    public global::System.Collections.Generic.List<StopTimeUpdate> StopTimeUpdates { get; } = new global::System.Collections.Generic.List<StopTimeUpdate>();

    [global::ProtoBuf.ProtoMember(4, Name = @"timestamp")]
    public ulong Timestamp { get; set; }

    [global::ProtoBuf.ProtoMember(6)]
    public TripProperties trip_properties { get; set; }

    [global::ProtoBuf.ProtoContract()]
    public class StopTimeEvent {
      /// <summary>
      /// There is no presence flag: an absent delay reads as 0, the same as an explicit delay of 0,
      /// and a 0 is not written back.
      /// </summary>
      [global::ProtoBuf.ProtoMember(1, Name = @"delay")]
      public int Delay { get; set; }

      /// <summary>
      /// Absolute Posix time of the event; 0 when only the delay is given.
      /// </summary>
      [global::ProtoBuf.ProtoMember(2, Name = @"time")]
      public long Time { get; set; }
    }

    [global::ProtoBuf.ProtoContract()]
    public class StopTimeUpdate {
      /// <summary>
      /// As with Delay, 0 stands both for an absent sequence and for sequence 0.
      /// </summary>
      [global::ProtoBuf.ProtoMember(1, Name = @"stop_sequence")]
      public uint StopSequence { get; set; }

      [global::ProtoBuf.ProtoMember(4, Name = @"stop_id")]
      public string StopId { get; set; } = "";

      [global::ProtoBuf.ProtoMember(2, Name = @"arrival")]
      public StopTimeEvent Arrival { get; set; }

      [global::ProtoBuf.ProtoMember(3, Name = @"departure")]
      public StopTimeEvent Departure { get; set; }

      /// <summary>
      /// There is no DefaultValue, so an absent value reads as SCHEDULED (0), and SCHEDULED is left
      /// out when writing.
      /// </summary>
      [global::ProtoBuf.ProtoMember(5)]
      public ScheduleRelationship schedule_relationship { get; set; }

      [global::ProtoBuf.ProtoContract()]
      public enum ScheduleRelationship {
        SCHEDULED = 0,
        SKIPPED = 1,
        NO_DATA = 2,
        UNSCHEDULED = 3,
      }
    }

    /// <summary>
    /// Properties of a trip added or duplicated by the feed.
    /// </summary>
    [global::ProtoBuf.ProtoContract()]
    public class TripProperties {
      /// <summary>
      /// Strings start as "", so an absent field reads as an empty string rather than null.
      /// </summary>
      [global::ProtoBuf.ProtoMember(1, Name = @"trip_id")]
      public string TripId { get; set; } = "";

      [global::ProtoBuf.ProtoMember(2, Name = @"start_date")]
      public string StartDate { get; set; } = "";

      [global::ProtoBuf.ProtoMember(3, Name = @"start_time")]
      public string StartTime { get; set; } = "";
    }
  }

  [global::ProtoBuf.ProtoContract()]
  public class VehiclePosition {
    [global::ProtoBuf.ProtoMember(1, Name = @"trip")]
    public TripDescriptor Trip { get; set; }

    [global::ProtoBuf.ProtoMember(8, Name = @"vehicle")]
    public VehicleDescriptor Vehicle { get; set; }

    /// <summary>
    /// Null when the feed gives no position, so check it before reading Latitude or Longitude.
    /// </summary>
    [global::ProtoBuf.ProtoMember(2, Name = @"position")]
    public Position Position { get; set; }

    /// <summary>
    /// Reads as 0 when absent, with no presence flag.
    /// </summary>
    [global::ProtoBuf.ProtoMember(3, Name = @"current_stop_sequence")]
    public uint CurrentStopSequence { get; set; }

    [global::ProtoBuf.ProtoMember(7, Name = @"stop_id")]
    public string StopId { get; set; } = "";

    /// <summary>
    /// IN_TRANSIT_TO when the feed does not say, as the specification defaults.
    /// </summary>
    [global::ProtoBuf.ProtoMember(4, Name = @"current_status")]
    [global::System.ComponentModel.DefaultValue(VehicleStopStatus.IN_TRANSIT_TO)]
    public VehicleStopStatus CurrentStatus { get; set; } = VehicleStopStatus.IN_TRANSIT_TO;

    [global::ProtoBuf.ProtoMember(5, Name = @"timestamp")]
    public ulong Timestamp { get; set; }

    /// <summary>
    /// An absent value reads as UNKNOWN_CONGESTION_LEVEL, the 0 member.
    /// </summary>
    [global::ProtoBuf.ProtoMember(6)]
    public CongestionLevel congestion_level { get; set; }

    /// <summary>
    /// An absent value reads as EMPTY, the 0 member, so a missing occupancy cannot be told apart
    /// from a reported EMPTY.
    /// </summary>
    [global::ProtoBuf.ProtoMember(9)]
    public OccupancyStatus occupancy_status { get; set; }

    /// <summary>
    /// A trip update for a trip known only from its vehicle position: same trip, vehicle and
    /// timestamp, without stop time updates.
    /// </summary>
    public TripUpdate ToTripUpdate() => new TripUpdate { Trip = Trip, Vehicle = Vehicle, Timestamp = Timestamp };

    [global::ProtoBuf.ProtoContract()]
    public enum VehicleStopStatus {
      INCOMING_AT = 0,
      STOPPED_AT = 1,
      IN_TRANSIT_TO = 2,
    }

    [global::ProtoBuf.ProtoContract()]
    public enum CongestionLevel {
      UNKNOWN_CONGESTION_LEVEL = 0,
      RUNNING_SMOOTHLY = 1,
      STOP_AND_GO = 2,
      CONGESTION = 3,
      SEVERE_CONGESTION = 4,
    }

    [global::ProtoBuf.ProtoContract()]
    public enum OccupancyStatus {
      EMPTY = 0,
      MANY_SEATS_AVAILABLE = 1,
      FEW_SEATS_AVAILABLE = 2,
      STANDING_ROOM_ONLY = 3,
      CRUSHED_STANDING_ROOM_ONLY = 4,
      FULL = 5,
      NOT_ACCEPTING_PASSENGERS = 6,
      NO_DATA_AVAILABLE = 7,
      NOT_BOARDABLE = 8,
    }
  }

  [global::ProtoBuf.ProtoContract()]
  public class Alert {
    /// <summary>
    /// Get-only lists are never null; each repeated field that is read is appended.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, Name = @"active_period")]
    public global::System.Collections.Generic.List<TimeRange> ActivePeriods { get; } = new global::System.Collections.Generic.List<TimeRange>();

    [global::ProtoBuf.ProtoMember(5, Name = @"informed_entity")]
    public global::System.Collections.Generic.List<EntitySelector> InformedEntities { get; } = new global::System.Collections.Generic.List<EntitySelector>();

    /// <summary>
    /// Cause starts at 1, so the initializer and DefaultValue both name UNKNOWN_CAUSE. Without them
    /// an absent cause would read as 0, which is no Cause member. UNKNOWN_CAUSE is the value left
    /// unwritten.
    /// </summary>
    [global::ProtoBuf.ProtoMember(6)]
    [global::System.ComponentModel.DefaultValue(Cause.UNKNOWN_CAUSE)]
    public Cause cause { get; set; } = Cause.UNKNOWN_CAUSE;

    /// <summary>
    /// Same pattern: an absent effect reads as UNKNOWN_EFFECT (8), not as NO_SERVICE (1).
    /// </summary>
    [global::ProtoBuf.ProtoMember(7)]
    [global::System.ComponentModel.DefaultValue(Effect.UNKNOWN_EFFECT)]
    public Effect effect { get; set; } = Effect.UNKNOWN_EFFECT;

    /// <summary>
    /// Null when absent; HeaderText and DescriptionText each hold a list of translations.
    /// </summary>
    [global::ProtoBuf.ProtoMember(10, Name = @"header_text")]
    public TranslatedString HeaderText { get; set; }

    [global::ProtoBuf.ProtoMember(11, Name = @"description_text")]
    public TranslatedString DescriptionText { get; set; }

    /// <summary>
    /// An absent value reads as UNKNOWN_SEVERITY (1), through the same initializer and DefaultValue
    /// pair.
    /// </summary>
    [global::ProtoBuf.ProtoMember(14)]
    [global::System.ComponentModel.DefaultValue(SeverityLevel.UNKNOWN_SEVERITY)]
    public SeverityLevel severity_level { get; set; } = SeverityLevel.UNKNOWN_SEVERITY;

    [global::ProtoBuf.ProtoContract()]
    public enum Cause {
      UNKNOWN_CAUSE = 1,
      OTHER_CAUSE = 2,
      TECHNICAL_PROBLEM = 3,
      STRIKE = 4,
      DEMONSTRATION = 5,
      ACCIDENT = 6,
      HOLIDAY = 7,
      WEATHER = 8,
      MAINTENANCE = 9,
      CONSTRUCTION = 10,
      POLICE_ACTIVITY = 11,
      MEDICAL_EMERGENCY = 12,
    }

    [global::ProtoBuf.ProtoContract()]
    public enum Effect {
      NO_SERVICE = 1,
      REDUCED_SERVICE = 2,
      SIGNIFICANT_DELAYS = 3,
      DETOUR = 4,
      ADDITIONAL_SERVICE = 5,
      MODIFIED_SERVICE = 6,
      OTHER_EFFECT = 7,
      UNKNOWN_EFFECT = 8,
      STOP_MOVED = 9,
      NO_EFFECT = 10,
      ACCESSIBILITY_ISSUE = 11,
    }

    [global::ProtoBuf.ProtoContract()]
    public enum SeverityLevel {
      UNKNOWN_SEVERITY = 1,
      INFO = 2,
      WARNING = 3,
      SEVERE = 4,
    }
  }

  /// <summary>
  /// Posix-time interval; a missing bound reads as 0.
  /// </summary>
  [global::ProtoBuf.ProtoContract()]
  public class TimeRange {
    [global::ProtoBuf.ProtoMember(1, Name = @"start")]
    public ulong Start { get; set; }

    [global::ProtoBuf.ProtoMember(2, Name = @"end")]
    public ulong End { get; set; }
  }

  [global::ProtoBuf.ProtoContract()]
  public class Position {
    /// <summary>
    /// IsRequired makes protobuf-net write the value even when it is 0, which a plain member would
    /// omit; latitude 0 is a real position.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, Name = @"latitude", IsRequired = true)]
    public float Latitude { get; set; }

    [global::ProtoBuf.ProtoMember(2, Name = @"longitude", IsRequired = true)]
    public float Longitude { get; set; }

    /// <summary>
    /// Bearing, odometer and speed have no presence flag, so an absent one reads as 0.
    /// </summary>
    [global::ProtoBuf.ProtoMember(3, Name = @"bearing")]
    public float Bearing { get; set; }

    [global::ProtoBuf.ProtoMember(4, Name = @"odometer")]
    public double Odometer { get; set; }

    [global::ProtoBuf.ProtoMember(5, Name = @"speed")]
    public float Speed { get; set; }
  }

  [global::ProtoBuf.ProtoContract()]
  public class TripDescriptor {
    [global::ProtoBuf.ProtoMember(1, Name = @"trip_id")]
    public string TripId { get; set; } = "";

    [global::ProtoBuf.ProtoMember(5, Name = @"route_id")]
    public string RouteId { get; set; } = "";

    [global::ProtoBuf.ProtoMember(6, Name = @"direction_id")]
    public uint DirectionId
    {
      // Gives 0 when unset; use ShouldSerializeDirectionId to tell an absent direction from
      // direction 0.
      get => __pbn__DirectionId.GetValueOrDefault();
      set => __pbn__DirectionId = value;
    }
    // Direction 0 is a real value, so presence is kept apart from it.
    public bool ShouldSerializeDirectionId() => __pbn__DirectionId != null;
    /// <summary>
    /// Null means absent. Any set value, 0 included, marks the field present, and the property
    /// offers no way back to null.
    /// </summary>
    private uint? __pbn__DirectionId;

    [global::ProtoBuf.ProtoMember(2, Name = @"start_time")]
    public string StartTime { get; set; } = "";

    [global::ProtoBuf.ProtoMember(3, Name = @"start_date")]
    public string StartDate { get; set; } = "";

    /// <summary>
    /// An absent value reads as Scheduled, the 0 member, which is then left out when writing.
    /// </summary>
    [global::ProtoBuf.ProtoMember(4)]
    public ScheduleRelationship schedule_relationship { get; set; }

    [global::ProtoBuf.ProtoContract()]
    public enum ScheduleRelationship {
      [global::ProtoBuf.ProtoEnum(Name = @"SCHEDULED")]
      Scheduled = 0,
      [global::ProtoBuf.ProtoEnum(Name = @"ADDED")]
      Added = 1,
      [global::ProtoBuf.ProtoEnum(Name = @"UNSCHEDULED")]
      Unscheduled = 2,
      [global::ProtoBuf.ProtoEnum(Name = @"CANCELED")]
      Canceled = 3,
      [global::ProtoBuf.ProtoEnum(Name = @"REPLACEMENT")]
      Replacement = 5,
      [global::ProtoBuf.ProtoEnum(Name = @"DUPLICATED")]
      Duplicated = 6,
      [global::ProtoBuf.ProtoEnum(Name = @"DELETED")]
      Deleted = 7,
      [global::ProtoBuf.ProtoEnum(Name = @"NEW")]
      New = 8,
    }
  }

  [global::ProtoBuf.ProtoContract()]
  public class VehicleDescriptor {
    [global::ProtoBuf.ProtoMember(1, Name = @"id")]
    public string Id { get; set; } = "";

    [global::ProtoBuf.ProtoMember(2, Name = @"label")]
    public string Label { get; set; } = "";

    [global::ProtoBuf.ProtoMember(3, Name = @"license_plate")]
    public string LicensePlate { get; set; } = "";

    /// <summary>
    /// An absent value reads as NO_VALUE, the 0 member.
    /// </summary>
    [global::ProtoBuf.ProtoMember(4)]
    public WheelchairAccessible wheelchair_accessible { get; set; }

    [global::ProtoBuf.ProtoContract()]
    public enum WheelchairAccessible {
      NO_VALUE = 0,
      UNKNOWN = 1,
      WHEELCHAIR_ACCESSIBLE = 2,
      WHEELCHAIR_INACCESSIBLE = 3,
    }
  }

  [global::ProtoBuf.ProtoContract()]
  public class EntitySelector {
    [global::ProtoBuf.ProtoMember(1, Name = @"agency_id")]
    public string AgencyId { get; set; } = "";

    [global::ProtoBuf.ProtoMember(2, Name = @"route_id")]
    public string RouteId { get; set; } = "";

    [global::ProtoBuf.ProtoMember(3, Name = @"route_type")]
    public int RouteType
    {
      // As with DirectionId, an unset route type reads as 0, and ShouldSerializeRouteType tells
      // the two apart.
      get => __pbn__RouteType.GetValueOrDefault();
      set => __pbn__RouteType = value;
    }
    // Route type 0 (tram) is a real value, so presence is kept apart from it.
    public bool ShouldSerializeRouteType() => __pbn__RouteType != null;
    /// <summary>
    /// Setting RouteType, even to 0, makes it present so that it is written.
    /// </summary>
    private int? __pbn__RouteType;

    /// <summary>
    /// Null unless the selector names a trip.
    /// </summary>
    [global::ProtoBuf.ProtoMember(4, Name = @"trip")]
    public TripDescriptor Trip { get; set; }

    [global::ProtoBuf.ProtoMember(5, Name = @"stop_id")]
    public string StopId { get; set; } = "";
  }

  [global::ProtoBuf.ProtoContract()]
  public class TranslatedString {
    [global::ProtoBuf.ProtoMember(1, Name = @"translation")]
    public global::System.Collections.Generic.List<Translation> Translations { get; } = new global::System.Collections.Generic.List<Translation>();

    [global::ProtoBuf.ProtoContract()]
    public class Translation {
      /// <summary>
      /// IsRequired makes protobuf-net write the text even when it is empty.
      /// </summary>
      [global::ProtoBuf.ProtoMember(1, Name = @"text", IsRequired = true)]
      public string Text { get; set; } = "";

      [global::ProtoBuf.ProtoMember(2, Name = @"language")]
      public string Language { get; set; } = "";
    }
  }

}
