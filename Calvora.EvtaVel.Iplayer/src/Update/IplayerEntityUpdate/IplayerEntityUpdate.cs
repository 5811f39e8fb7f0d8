/*
 * Typed update wrappers, one per player entity kind, each pairing a model definition with the id
 * from the base class. Each subclass overrides Type with the full name of its domain type.
 * IplayerUpdate uses that key with Id to replace a pending update for the same entity.
 */
using Calvora.EvtaVel.Iplayer.ModelDefinition;
using Calvora.EvtaVel.Playlist.Clips;

namespace Calvora.EvtaVel.Iplayer.Update.IplayerEntityUpdate
{
    public class ClipUpdate : BaseIplayerEntityUpdate
    {
        public ModelDefinition.IplayerClip Definition { get; set; }
        /// <summary>
        /// Filled from the clip's Order; for a reference clip this is the reference's order, not
        /// the target's.
        /// </summary>
        public int Position { get; set; }
        public long PlaylistId { get; set; }
        public override string Type => typeof(Playlist.Clips.Clip).FullName;
    }
    public class PlaylistUpdate : BaseIplayerEntityUpdate
    {
        public ModelDefinition.IplayerPlaylist Definition { get; set; }
        public override string Type => typeof(Playlist.PlaylistDefinition).FullName;
    }
    public class UrgentMessageUpdate : BaseIplayerEntityUpdate
    {
        public ModelDefinition.IplayerUrgentMessageConfig Definition { get; set; }
        public override string Type => typeof(Data.Messages.UrgentMessageConfig).FullName;
    }
    public class DisplayLinkUpdate : BaseIplayerEntityUpdate
    {
        public ScreenClip Definition { get; set; }
        public int Position { get; set; }
        public override string Type => typeof(Display.DisplayTemplateLink).FullName;
    }
    public class DisplayUpdate : BaseIplayerEntityUpdate
    {
        public ScreenPlaylist Definition { get; set; }
        public override string Type => typeof(Display.DisplayDefinition).FullName;
    }
}
