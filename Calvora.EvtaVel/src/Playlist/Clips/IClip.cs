using Calvora.EvtaVel.Files;

namespace Calvora.EvtaVel.Playlist.Clips
{
    public interface IClip
    {
        long Id { get; set; }
    }

    /// <summary>
    /// A clip whose refresh is scheduled from its RefreshRate.
    /// </summary>
    public interface IEntityWithRefreshRate
    {
        long Id { get; }

        int RefreshRate { get; }

        bool RefreshOnDateChange { get; }
    }

    public interface IEntityWithExpectedRefreshRate
    {
        int? ExpectedRefreshRate { get; }
    }

    /// <summary>
    /// A clip that says what to show when its data is not available.
    /// </summary>
    public interface IClipWithData
    {
        DataNotAvailableHandlingOption DataNotAvailableOption { get; }

        File DataNotAvailableFile { get; }
    }
}
