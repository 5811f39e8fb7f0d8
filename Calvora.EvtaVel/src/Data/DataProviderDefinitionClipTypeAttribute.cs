/*
 * Attribute that declares a playlist clip type on a class; AllowMultiple lets one class list
 * several.
 */
using Calvora.EvtaVel.Playlist.Clips;
using System;

namespace Calvora.EvtaVel.Data
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class DataProviderDefinitionClipTypeAttribute : Attribute
    {
        public PlaylistClipType ClipType { get; }

        public DataProviderDefinitionClipTypeAttribute(PlaylistClipType clipType)
        {
            this.ClipType = clipType;
        }
    }
}
