/*
 * Placed on clip or component classes to name the data provider interface they need. GetClipTypes
 * and GetComponentsTypes match InterfaceType against a provider's interfaces, and ClipSubType
 * becomes the sub-type paired with the clip type.
 */
using Calvora.EvtaVel.Playlist.Clips;
using System;

namespace Calvora.EvtaVel.Data
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class DataProviderInterfaceAttribute : Attribute
    {
        public Type InterfaceType { get; }
        public PlaylistClipSubType ClipSubType { get; }
        public bool Required { get; }

        public DataProviderInterfaceAttribute(Type type, PlaylistClipSubType subType = PlaylistClipSubType.NoSubType, bool required = false)
        {
            this.InterfaceType = type;
            this.ClipSubType = subType;
            this.Required = required;
        }
    }
}
