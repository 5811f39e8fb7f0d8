/*
 * Declares marker interfaces that pair each clip or component type with the data type its provider
 * yields, by closing IClipDataProvider or IComponentDataProvider over that pair. None of them adds
 * members, so implementing one only fixes these two type arguments. The transport clip interface
 * also inherits the transport component interface, so a single implementation covers both
 * contracts.
 */
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Data.Directory;
using Calvora.EvtaVel.Data.External;
using Calvora.EvtaVel.Data.Facebook;
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.Data.Transport;
using Calvora.EvtaVel.Data.Weather;
using Calvora.EvtaVel.MotionDetection;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Playlist.Clips.Datasources;
using Calvora.EvtaVel.Transport;

namespace Calvora.EvtaVel.Data
{
    public interface IDirectoryClipDataProvider : IClipDataProvider<DirectoryClip, DirectoryData>
    {
    }

    public interface IExternalClipDataProvider : IClipDataProvider<ExternalDataClip, ExternalData>
    {
    }

    public interface IFacebookClipDataProvider : IClipDataProvider<FacebookClip, FacebookClipData>
    {
    }

    public interface IMessageClipDataProvider : IClipDataProvider<MessageClip, MessageCollectionData>
    {
    }

    public interface IParkingClipDataProvider : IClipDataProvider<ParkingClip, ParkingClipData>
    {
    }

    /// <summary>
    /// The schedule data is closed over the plain ScheduleEntry type, so these providers yield
    /// entries of exactly that type.
    /// </summary>
    public interface IScheduleClipDataProvider : IClipDataProvider<ScheduleClip, ScheduleClipData<ScheduleEntry>>
    {
    }

    /// <summary>
    /// Transport providers serve transport clips and transport components alike.
    /// </summary>
    public interface ITransportClipDataProvider : IClipDataProvider<TransportClip, BaseTransportData>, ITransportComponentDataProvider
    {
    }

    public interface IWeatherClipDataProvider : IClipDataProvider<WeatherClip, WeatherData>
    {
    }

    /// <summary>
    /// ExternalData is abstract, so an implementation returns one of its concrete subclasses, just
    /// as the external clip provider does.
    /// </summary>
    public interface IExternalDataComponentDataProvider : IComponentDataProvider<ExternalDataComponent, ExternalData>
    {
    }

    public interface IMotionDetectionComponentDataProvider : IComponentDataProvider<MotionDetectionComponent, MotionDetectionData>
    {
    }

    /// <summary>
    /// Every ITransportClipDataProvider also implements this interface through inheritance.
    /// </summary>
    public interface ITransportComponentDataProvider : IComponentDataProvider<TransportComponent, TransportComponentData>
    {
    }
}
