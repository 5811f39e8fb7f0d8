/*
 * Class-only, non-inherited, single-use attribute that tags a clip class with the PlaylistClipType
 * it stands for.
 */
namespace Calvora.EvtaVel.Playlist.Clips;

[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
public class ClipTypeAttribute : Attribute
{
    public PlaylistClipType ClipType { get; }

    public ClipTypeAttribute(PlaylistClipType clipType)
    {
        ClipType = clipType;
    }
}
