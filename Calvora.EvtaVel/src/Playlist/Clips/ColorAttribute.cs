using System;

namespace Calvora.EvtaVel.Playlist.Clips
{
    /// <summary>
    /// The display color of a clip type or sub type member, read by Clip.GetColor.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ColorAttribute : Attribute
    {
        public string Color { get; }

        public ColorAttribute(string color)
        {
            Color = color;
        }
    }
}
