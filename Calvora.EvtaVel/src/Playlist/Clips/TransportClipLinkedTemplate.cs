namespace Calvora.EvtaVel.Playlist.Clips
{
    /// <summary>
    /// Names of the data sources a template linked to a transport clip reads.
    /// </summary>
    public static class TransportClipLinkedTemplate
    {
        public const string TRANSPORT_STOPS_DATA_SOURCE_MODEL_NAME = "TransportStops";
        public const string TRANSPORT_TRIPS_DATA_SOURCE_MODEL_NAME = "TransportTrips";
        public const string TRANSPORT_TRIPS_STOPS_DATA_SOURCE_MODEL_NAME = "TransportTripsStops";
        public const string TRANSPORT_MESSAGES_DATA_SOURCE_MODEL_NAME = "TransportMessages";
    }

    /// <summary>
    /// One data source of a transport clip, known by the identifier of the data it reads.
    /// </summary>
    public record TransportClipDataSource(string UniqueIdentifier);
}
