/*
 * Three video conversion presets numbered 1 to 3; no member is 0, so default(VideoPreset) has no
 * name.
 */
namespace Calvora.EvtaVel.BusinessLayer.MediaConversion
{
    public enum VideoPreset
    {
        Standard = 1,

        Quality = 2,

        HighQuality = 3,
    }
}
