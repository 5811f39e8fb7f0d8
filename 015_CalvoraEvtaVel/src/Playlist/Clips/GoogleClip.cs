using System.ComponentModel.DataAnnotations;
using Calvora.Common;

namespace Calvora.EvtaVel.Playlist.Clips;

[ClipType(PlaylistClipType.Google)]
public class GoogleClip : Clip
{
    public static bool ValidateType(PlaylistClipType clipType, string? clipSubType = null)
    {
        return clipType == PlaylistClipType.Google;
    }

    public GoogleClip() : base(PlaylistClipType.Google)
    {
    }

    /// <summary>
    /// Required and at most 2048 characters; error text comes from the shared resources.
    /// </summary>
    [Required(ErrorMessageResourceName = nameof(Resources.Validation_RequiredField), ErrorMessageResourceType = typeof(Resources))]
    [StringLength(2048)]
    public string Url { get; set; }
}
