/*
 * Clip type for a live stream, storing its URL, stream type and an audio flag; ValidateType
 * accepts only LiveStream, whatever the sub-type.
 */
using Calvora.EvtaVel.Files;

namespace Calvora.EvtaVel.Playlist.Clips;

[ClipType(PlaylistClipType.LiveStream)]
public class LiveStreamClip : Clip
{
    public static bool ValidateType(PlaylistClipType clipType, string? clipSubType = null)
    {
        return clipType == PlaylistClipType.LiveStream;
    }
    
    public LiveStreamType LiveStreamType { get; set; }

    public LiveStreamClip() : base(PlaylistClipType.LiveStream)
    {
    }

    public bool IsAudio { get; set; }
    public string Url { get; set; }
}
