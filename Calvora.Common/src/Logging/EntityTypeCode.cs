/*
 * Entity kinds used in logging, each pinned to an explicit, non-contiguous numeric code.
 */
namespace Calvora.Common.Logging
{
    public enum EntityTypeCode
    {
        Clip = 1,
        Player = 2,
        Display = 3,
        DisplayTemplateLink = 9,
        Playlist = 15,
        UrgentMessage = 47
    }

}
