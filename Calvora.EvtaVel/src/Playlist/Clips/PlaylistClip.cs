/*
 * Defines a clip that embeds another playlist definition, referenced by PlaylistClipPlaylistId.
 * The definition itself is left out of serialization, and ValidateType matches only the Playlist
 * clip type.
 */
using Calvora.Common;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Playlist.Clips
{
    [ClipType(PlaylistClipType.Playlist)]
    public class PlaylistClip : Clip
    {
        public static bool ValidateType(PlaylistClipType clipType, string clipSubType = null)
        {
            return clipType == PlaylistClipType.Playlist;
        }

        /// <summary>
        /// Defaults to true, unlike MessageClip's flag of the same name, which starts false.
        /// </summary>
        public bool PlayAllInASingleSlide { get; set; } = true;


        public PlaylistClip() : base(PlaylistClipType.Playlist) { }

        public long PlaylistClipPlaylistId { get; set; }

        [RelatedEntity(RelationType.Parent, "PlaylistClipPlaylistId")]
        [IgnoreDataMember]
        public PlaylistDefinition PlaylistClipPlaylist { get; set; }
    }
}
