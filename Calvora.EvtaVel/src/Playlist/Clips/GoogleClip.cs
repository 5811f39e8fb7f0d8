/*
 * Clip type for Google Slides that stores only a required URL of at most 2048 characters;
 * ValidateType accepts only GoogleSlides and ignores the sub-type.
 */
using System.ComponentModel.DataAnnotations;
using Calvora.Common;

namespace Calvora.EvtaVel.Playlist.Clips;

[ClipType(PlaylistClipType.GoogleSlides)]
public class GoogleClip : Clip
{
    public static bool ValidateType(PlaylistClipType clipType, string? clipSubType = null)
    {
        return clipType == PlaylistClipType.GoogleSlides;
    }

    public GoogleClip() : base(PlaylistClipType.GoogleSlides)
    {
    }

    [Required(ErrorMessageResourceName = nameof(Calvora.Common.Resources.Validation_RequiredField), ErrorMessageResourceType = typeof(Calvora.Common.Resources))]
    [StringLength(2048)]
    public string Url { get; set; }
}
