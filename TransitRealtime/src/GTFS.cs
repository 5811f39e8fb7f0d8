namespace TransitRealtime {

  /// <summary>
  /// A stop may be a physical location, or a cluster of locations, where transit vehicles
  /// stop to load or unload passengers.
  /// </summary>
  [global::ProtoBuf.ProtoContract()]
  public class Stop : global::ProtoBuf.IExtensible {
    /// <summary>
    /// Holds fields whose tag numbers this class does not declare, so a decode-then-encode round
    /// trip keeps them. The holder is created only when createIfMissing is true.
    /// </summary>
    private global::ProtoBuf.IExtension __pbn__extensionData;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

    /// <summary>
    /// The tag number, not the property name, identifies the field on the wire. Changing it stops
    /// data written under the old number from being read into this property.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, Name = @"stop_id")]
    [global::System.ComponentModel.DefaultValue("")]
    public string StopId
    {
      // An absent value reads as "", so the getter cannot tell absent from an explicit empty
      // string. ShouldSerializeStopId is the presence test, and only a non-null backing field is
      // written.
      get => __pbn__StopId ?? "";
      set => __pbn__StopId = value;
    }
    /// <summary>
    /// protobuf-net finds this method by its name to decide whether field 1 is written. Renaming it
    /// changes what gets serialized.
    /// </summary>
    public bool ShouldSerializeStopId() => __pbn__StopId != null;
    /// <summary>
    /// Nulling the backing field marks the field absent again. Assigning "" instead would still
    /// write an empty string.
    /// </summary>
    public void ResetStopId() => __pbn__StopId = null;
    private string __pbn__StopId;

    [global::ProtoBuf.ProtoMember(2, Name = @"stop_code")]
    public TranslatedString StopCode { get; set; }

    [global::ProtoBuf.ProtoMember(3, Name = @"stop_name")]
    public TranslatedString StopName { get; set; }

    [global::ProtoBuf.ProtoMember(4, Name = @"tts_stop_name")]
    public TranslatedString TtsStopName { get; set; }

    [global::ProtoBuf.ProtoMember(5, Name = @"stop_desc")]
    public TranslatedString StopDesc { get; set; }

    [global::ProtoBuf.ProtoMember(6, Name = @"stop_lat")]
    public float StopLat
    {
      // An absent latitude reads as 0, which is also a real coordinate. Callers that need to know
      // whether a position was sent must check ShouldSerializeStopLat.
      get => __pbn__StopLat.GetValueOrDefault();
      set => __pbn__StopLat = value;
    }
    public bool ShouldSerializeStopLat() => __pbn__StopLat != null;
    public void ResetStopLat() => __pbn__StopLat = null;
    private float? __pbn__StopLat;

    [global::ProtoBuf.ProtoMember(7, Name = @"stop_lon")]
    public float StopLon
    {
      get => __pbn__StopLon.GetValueOrDefault();
      set => __pbn__StopLon = value;
    }
    public bool ShouldSerializeStopLon() => __pbn__StopLon != null;
    public void ResetStopLon() => __pbn__StopLon = null;
    private float? __pbn__StopLon;

    [global::ProtoBuf.ProtoMember(8, Name = @"zone_id")]
    [global::System.ComponentModel.DefaultValue("")]
    public string ZoneId
    {
      get => __pbn__ZoneId ?? "";
      set => __pbn__ZoneId = value;
    }
    public bool ShouldSerializeZoneId() => __pbn__ZoneId != null;
    public void ResetZoneId() => __pbn__ZoneId = null;
    private string __pbn__ZoneId;

    /// <summary>
    /// Can be provided if this stop has a web page that provides information about the stop,
    /// local events that might affect accessibility, nearby points of interest, or other facts
    /// useful for riders getting to, from, or waiting at this stop
    /// </summary>
    [global::ProtoBuf.ProtoMember(9, Name = @"stop_url")]
    public TranslatedString StopUrl { get; set; }

    /// <summary>
    /// This stop may be grouped with other stops to form a location in a parent station, or to
    /// indicate a multi-lane platform with multiple boarding areas
    /// </summary>
    [global::ProtoBuf.ProtoMember(11, Name = @"parent_station")]
    [global::System.ComponentModel.DefaultValue("")]
    public string ParentStation
    {
      get => __pbn__ParentStation ?? "";
      set => __pbn__ParentStation = value;
    }
    public bool ShouldSerializeParentStation() => __pbn__ParentStation != null;
    public void ResetParentStation() => __pbn__ParentStation = null;
    private string __pbn__ParentStation;

    [global::ProtoBuf.ProtoMember(12, Name = @"stop_timezone")]
    [global::System.ComponentModel.DefaultValue("")]
    public string StopTimezone
    {
      get => __pbn__StopTimezone ?? "";
      set => __pbn__StopTimezone = value;
    }
    public bool ShouldSerializeStopTimezone() => __pbn__StopTimezone != null;
    public void ResetStopTimezone() => __pbn__StopTimezone = null;
    private string __pbn__StopTimezone;

    /// <summary>
    /// No Name is given, so the member name wheelchair_boarding serves as the field name.
    /// </summary>
    [global::ProtoBuf.ProtoMember(13)]
    [global::System.ComponentModel.DefaultValue(WheelchairBoarding.Unknown)]
    public WheelchairBoarding wheelchair_boarding
    {
      // An absent value and an explicit Unknown both read as Unknown. Only the nullable backing
      // field shows whether a value was sent.
      get => __pbn__wheelchair_boarding ?? WheelchairBoarding.Unknown;
      set => __pbn__wheelchair_boarding = value;
    }
    public bool ShouldSerializewheelchair_boarding() => __pbn__wheelchair_boarding != null;
    public void Resetwheelchair_boarding() => __pbn__wheelchair_boarding = null;
    private WheelchairBoarding? __pbn__wheelchair_boarding;

    /// <summary>
    /// Identifies the `Pathways:Levels` model that applies to this stop
    /// </summary>
    [global::ProtoBuf.ProtoMember(14, Name = @"level_id")]
    [global::System.ComponentModel.DefaultValue("")]
    public string LevelId
    {
      get => __pbn__LevelId ?? "";
      set => __pbn__LevelId = value;
    }
    public bool ShouldSerializeLevelId() => __pbn__LevelId != null;
    public void ResetLevelId() => __pbn__LevelId = null;
    private string __pbn__LevelId;

    [global::ProtoBuf.ProtoMember(15, Name = @"platform_code")]
    public TranslatedString PlatformCode { get; set; }

    /// <summary>
    /// The numeric values are what goes on the wire, so existing members must keep their numbers.
    /// </summary>
    [global::ProtoBuf.ProtoContract()]
    public enum WheelchairBoarding
    {
            
      /// <summary>
      /// Unknown must stay 0, because it is the value read when the field is absent.
      /// </summary>
      [global::ProtoBuf.ProtoEnum(Name = @"UNKNOWN")]
      Unknown = 0,
            
      [global::ProtoBuf.ProtoEnum(Name = @"AVAILABLE")]
      Available = 1,
            
      [global::ProtoBuf.ProtoEnum(Name = @"NOT_AVAILABLE")]
      NotAvailable = 2,
    }

  }

  /// <summary>
  /// The repeated members are get-only and never null. An empty list writes nothing. Per the
  /// comments below, an empty StartTimes or ServiceDates means the modification applies to all
  /// instances or dates.
  /// </summary>
  [global::ProtoBuf.ProtoContract()]
  public class TripModifications : global::ProtoBuf.IExtensible {
    private global::ProtoBuf.IExtension __pbn__extensionData;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

    /// <summary>
    /// Defines the subset of trips that will be modified
    /// </summary>
    [global::ProtoBuf.ProtoMember(1)]
    public global::System.Collections.Generic.List<SelectedTrips> selected_trips { get; } = new global::System.Collections.Generic.List<SelectedTrips>();

    /// <summary>
    /// Used to identify which instances of the selected trip(s) are modified;
    /// instances are identified by their start-time, as defined by GTFS (trips.txt and stop_times.txt).
    /// If no start times are given, then all instances of the selected trip(s) are modified.
    /// Format is HH:MM:SS (Note: for GTFS-realtime, the 24:00 time-window is extended to 48:00).
    /// Example: 14:35:00
    /// </summary>
    [global::ProtoBuf.ProtoMember(2, Name = @"start_times")]
    public global::System.Collections.Generic.List<string> StartTimes { get; } = new global::System.Collections.Generic.List<string>();

    /// <summary>
    /// Defines the service dates for which the modification(s) apply. If no service dates
    /// are provided, then the modification(s) apply for all service dates.
    /// Format is yyyymmdd.
    /// </summary>
    [global::ProtoBuf.ProtoMember(3, Name = @"service_dates")]
    public global::System.Collections.Generic.List<string> ServiceDates { get; } = new global::System.Collections.Generic.List<string>();

    /// <summary>
    /// Decoding into an existing instance appends to these lists rather than replacing them, so
    /// entries accumulate.
    /// </summary>
    [global::ProtoBuf.ProtoMember(4, Name = @"modifications")]
    public global::System.Collections.Generic.List<Modification> Modifications { get; } = new global::System.Collections.Generic.List<Modification>();

    [global::ProtoBuf.ProtoContract()]
    public class Modification : global::ProtoBuf.IExtensible {
      private global::ProtoBuf.IExtension __pbn__extensionData;
      global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
          => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

      /// <summary>
      /// Null when the selector was not sent. Check it before reading its members.
      /// </summary>
      [global::ProtoBuf.ProtoMember(1, Name = @"start_stop_selector")]
      public StopSelector StartStopSelector { get; set; }

      [global::ProtoBuf.ProtoMember(2, Name = @"end_stop_selector")]
      public StopSelector EndStopSelector { get; set; }

      /// <summary>
      /// Additional delay incurred by the modification.
      /// </summary>
      [global::ProtoBuf.ProtoMember(3, Name = @"propagated_modification_delay")]
      [global::System.ComponentModel.DefaultValue(0)]
      public int PropagatedModificationDelay
      {
        // An absent delay reads as 0, the same as an explicit zero delay.
        // ShouldSerializePropagatedModificationDelay tells the two apart.
        get => __pbn__PropagatedModificationDelay ?? 0;
        set => __pbn__PropagatedModificationDelay = value;
      }
      public bool ShouldSerializePropagatedModificationDelay() => __pbn__PropagatedModificationDelay != null;
      public void ResetPropagatedModificationDelay() => __pbn__PropagatedModificationDelay = null;
      private int? __pbn__PropagatedModificationDelay;

      [global::ProtoBuf.ProtoMember(4, Name = @"replacement_stops")]
      public global::System.Collections.Generic.List<ReplacementStop> ReplacementStops { get; } = new global::System.Collections.Generic.List<ReplacementStop>();

      /// <summary>
      /// Reference to an associated Service Alert entity, for example used to explain the
      /// cause (strike, maintenance work etc.) of the given modification.
      /// </summary>
      [global::ProtoBuf.ProtoMember(5, Name = @"service_alert_id")]
      [global::System.ComponentModel.DefaultValue("")]
      public string ServiceAlertId
      {
        get => __pbn__ServiceAlertId ?? "";
        set => __pbn__ServiceAlertId = value;
      }
      public bool ShouldSerializeServiceAlertId() => __pbn__ServiceAlertId != null;
      public void ResetServiceAlertId() => __pbn__ServiceAlertId = null;
      private string __pbn__ServiceAlertId;

      /// <summary>
      /// Moment when this individual modification was last changed, as opposed to other
      /// modifications defined in this feed.
      /// Posix timestamp - number of seconds from 1st January 1970 00:00:00 UTC.
      /// </summary>
      [global::ProtoBuf.ProtoMember(6, Name = @"last_modified_time")]
      public ulong LastModifiedTime
      {
        // An absent time reads as 0, which as a Posix timestamp is 1970-01-01 00:00:00 UTC. Check
        // ShouldSerializeLastModifiedTime before comparing or ordering modifications by this
        // value.
        get => __pbn__LastModifiedTime ?? 0;
        set => __pbn__LastModifiedTime = value;
      }
      public bool ShouldSerializeLastModifiedTime() => __pbn__LastModifiedTime != null;
      public void ResetLastModifiedTime() => __pbn__LastModifiedTime = null;
      private ulong? __pbn__LastModifiedTime;

    }

    [global::ProtoBuf.ProtoContract()]
    public class SelectedTrips : global::ProtoBuf.IExtensible {
      private global::ProtoBuf.IExtension __pbn__extensionData;
      global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
          => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

      [global::ProtoBuf.ProtoMember(1, Name = @"trip_ids")]
      public global::System.Collections.Generic.List<string> TripIds { get; } = new global::System.Collections.Generic.List<string>();

      /// <summary>
      /// Used to identify a shape ID for trips that are currently not in the feed;
      /// this will be the shape between the replacement stops.
      /// </summary>
      [global::ProtoBuf.ProtoMember(2, Name = @"shape_id")]
      [global::System.ComponentModel.DefaultValue("")]
      public string ShapeId
      {
        get => __pbn__ShapeId ?? "";
        set => __pbn__ShapeId = value;
      }
      public bool ShouldSerializeShapeId() => __pbn__ShapeId != null;
      public void ResetShapeId() => __pbn__ShapeId = null;
      private string __pbn__ShapeId;

    }

  }

  /// <summary>
  /// Each member tracks its presence separately, so a decoded selector may carry a sequence, a stop
  /// id, both or neither.
  /// </summary>
  [global::ProtoBuf.ProtoContract()]
  public class StopSelector : global::ProtoBuf.IExtensible {
    private global::ProtoBuf.IExtension __pbn__extensionData;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

    [global::ProtoBuf.ProtoMember(1, Name = @"stop_sequence")]
    public uint StopSequence
    {
      // An absent sequence reads as 0, the same as an explicit 0. Use ShouldSerializeStopSequence
      // to tell whether this selector matches by sequence.
      get => __pbn__StopSequence ?? 0;
      set => __pbn__StopSequence = value;
    }
    public bool ShouldSerializeStopSequence() => __pbn__StopSequence != null;
    public void ResetStopSequence() => __pbn__StopSequence = null;
    private uint? __pbn__StopSequence;

    [global::ProtoBuf.ProtoMember(2, Name = @"stop_id")]
    [global::System.ComponentModel.DefaultValue("")]
    public string StopId
    {
      get => __pbn__StopId ?? "";
      set => __pbn__StopId = value;
    }
    public bool ShouldSerializeStopId() => __pbn__StopId != null;
    public void ResetStopId() => __pbn__StopId = null;
    private string __pbn__StopId;

  }

  [global::ProtoBuf.ProtoContract()]
  public class ReplacementStop : global::ProtoBuf.IExtensible {
    private global::ProtoBuf.IExtension __pbn__extensionData;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

    /// <summary>
    /// The expected travel time from the previous replacement stop to this replacement stop.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, Name = @"travel_time_to_stop")]
    public int TravelTimeToStop
    {
      // An absent travel time reads as 0. ShouldSerializeTravelTimeToStop distinguishes an unsent
      // value from a zero one.
      get => __pbn__TravelTimeToStop ?? 0;
      set => __pbn__TravelTimeToStop = value;
    }
    public bool ShouldSerializeTravelTimeToStop() => __pbn__TravelTimeToStop != null;
    public void ResetTravelTimeToStop() => __pbn__TravelTimeToStop = null;
    private int? __pbn__TravelTimeToStop;

    [global::ProtoBuf.ProtoMember(2, Name = @"stop_id")]
    [global::System.ComponentModel.DefaultValue("")]
    public string StopId
    {
      get => __pbn__StopId ?? "";
      set => __pbn__StopId = value;
    }
    public bool ShouldSerializeStopId() => __pbn__StopId != null;
    public void ResetStopId() => __pbn__StopId = null;
    private string __pbn__StopId;

  }

}
