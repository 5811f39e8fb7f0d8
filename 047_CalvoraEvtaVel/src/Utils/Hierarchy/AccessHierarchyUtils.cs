using System;
using Calvora.Common;
using Calvora.Common.Fonts;
using Calvora.EvtaVel.Data.Messages;
using Calvora.EvtaVel.Data.Transport;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Products.Player;
using Calvora.EvtaVel.Template;
using Calvora.EvtaVel.Transit;

namespace Calvora.EvtaVel.Utils.Hierarchy
{
    /// <summary>
    /// Links permission object kinds to model types in both directions.
    /// </summary>
    public static class AccessHierarchyUtils
    {
        /// <summary>
        /// Any kind without a case, NotValidType included, throws InvalidCastException instead of
        /// returning null.
        /// </summary>
        public static Type ObjectPermissionsObjectTypeToAccessHierarchyType(ObjectPermissionsObjectType type)
        {
            switch (type)
            {
                case ObjectPermissionsObjectType.Player:
                    return typeof(PlayerDefinition);
                case ObjectPermissionsObjectType.Clip:
                    return typeof(Clip);
                case ObjectPermissionsObjectType.DataGroup:
                    return typeof(DataGroup);
                case ObjectPermissionsObjectType.Playlist:
                    return typeof(PlaylistDefinition);
                case ObjectPermissionsObjectType.MessageCollection:
                    return typeof(MessageCollection);
                case ObjectPermissionsObjectType.TransportMessageCollection:
                    return typeof(TransportMessageCollection);
                case ObjectPermissionsObjectType.FontFamily:
                    return typeof(FontFamily);
                case ObjectPermissionsObjectType.LoginProvider:
                    return typeof(LoginProvider);
                case ObjectPermissionsObjectType.TransportDataProvider:
                    return typeof(TransportDataProvider);
                case ObjectPermissionsObjectType.Role:
                    return typeof(EvvavioRole);
                case ObjectPermissionsObjectType.TemplateDataSource:
                    return typeof(TemplateDataSource);
                default:
                    throw new InvalidCastException();
            }
        }

        /// <summary>
        /// IsAssignableFrom lets a derived type map to its base's kind, e.g. a subclass of Clip
        /// gives Clip.
        /// </summary>
        public static ObjectPermissionsObjectType AccessHierarchyTypeToObjectPermissionsObjectType(Type type)
        {
            // Checks run in this order and the first match wins, so a type assignable to two
            // listed types gets the kind of the earlier check.
            if (typeof(PlayerDefinition).IsAssignableFrom(type))
                return ObjectPermissionsObjectType.Player;
            if (typeof(Clip).IsAssignableFrom(type))
                return ObjectPermissionsObjectType.Clip;
            if (typeof(DataGroup).IsAssignableFrom(type))
                return ObjectPermissionsObjectType.DataGroup;
            if (typeof(PlaylistDefinition).IsAssignableFrom(type))
                return ObjectPermissionsObjectType.Playlist;
            if (typeof(MessageCollection).IsAssignableFrom(type))
                return ObjectPermissionsObjectType.MessageCollection;
            if (typeof(TransportMessageCollection).IsAssignableFrom(type))
                return ObjectPermissionsObjectType.TransportMessageCollection;
            if (typeof(FontFamily).IsAssignableFrom(type))
                return ObjectPermissionsObjectType.FontFamily;
            if (typeof(LoginProvider).IsAssignableFrom(type))
                return ObjectPermissionsObjectType.LoginProvider;
            if (typeof(TransportDataProvider).IsAssignableFrom(type))
                return ObjectPermissionsObjectType.TransportDataProvider;
            if (typeof(EvvavioRole).IsAssignableFrom(type))
                return ObjectPermissionsObjectType.Role;
            if (typeof(TemplateDataSource).IsAssignableFrom(type))
                return ObjectPermissionsObjectType.TemplateDataSource;
            // Unmatched types give NotValidType, and so does a null type, since
            // IsAssignableFrom(null) is false. This method never throws, unlike
            // ObjectPermissionsObjectTypeToAccessHierarchyType.
            return ObjectPermissionsObjectType.NotValidType;
        }
    }
}
