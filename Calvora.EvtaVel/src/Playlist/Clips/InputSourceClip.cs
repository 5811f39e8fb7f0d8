/*
 * Clip type for an input source, holding its input type and an optional custom name; ValidateType
 * accepts only InputSource and ignores the sub-type.
 */
namespace Calvora.EvtaVel.Playlist.Clips;

[ClipType(PlaylistClipType.InputSource)]
public class InputSourceClip : Clip
{
    public static bool ValidateType(PlaylistClipType clipType, string? clipSubType = null)
    {
        return clipType == PlaylistClipType.InputSource;
    }

    public InputSourceClip() : base(PlaylistClipType.InputSource)
    {
        
    }
    public InputSourceType InputType { get; set; }
    
    public string? CustomInputName { get; set; }
}
