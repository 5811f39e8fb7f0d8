/*
 * A clip with no data of its own. It only registers the StaticTemplate clip type, and ValidateType
 * accepts that type whatever the subtype.
 */
using Calvora.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System.Dynamic;
using Calvora.EvtaVel.Data;

namespace Calvora.EvtaVel.Playlist.Clips
{
    [ClipType(PlaylistClipType.StaticTemplate)]
    public class StaticClip : Clip
    {
        public static bool ValidateType(PlaylistClipType clipType, string? clipSubType = null) => clipType == PlaylistClipType.StaticTemplate;
        public StaticClip() : base(PlaylistClipType.StaticTemplate)
        {
        }
    }
}
