/*
 * Translates between ObjectPermissionsObjectType kinds and the model types they stand for in the
 * access hierarchy, in both directions. The forward lookup is a switch keyed by kind. The reverse
 * walks the same eleven types with IsAssignableFrom, so a subclass of a listed type maps to that
 * type's kind. Adding a kind means adding it to both methods, or one direction will miss it.
 */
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
    public static class AccessHierarchyUtils
    {
        /// <summary>
        /// Any kind without a case, NONE included, throws InvalidCastException instead of
        /// returning null.
        /// </summary>
        public static Type ObjectPermissionsObjectTypeToAccessHierarchyType(ObjectPermissionsObjectType type)
        {
            // Each case returns the base type that
            // AccessHierarchyTypeToObjectPermissionsObjectType tests for that kind. A kind
            // converted to a type and back therefore returns the same kind, as long as no listed
            // type derives from one tested earlier in that method.
            switch (type)
            {
                case ObjectPermissionsObjectType.PLAYER:
                    return typeof(PlayerDefinition);
                case ObjectPermissionsObjectType.CLIP:
                    return typeof(Clip);
                case ObjectPermissionsObjectType.FOLDER:
                    return typeof(DataGroup);
                case ObjectPermissionsObjectType.PLAYLIST:
                    return typeof(PlaylistDefinition);
                case ObjectPermissionsObjectType.MESSAGE_COLLECTION:
                    return typeof(MessageCollection);
                case ObjectPermissionsObjectType.TRANSPORT_MESSAGE_COLLECTION:
                    return typeof(TransportMessageCollection);
                case ObjectPermissionsObjectType.FONTFAMILY:
                    return typeof(FontFamily);
                case ObjectPermissionsObjectType.LOGINPROVIDER:
                    return typeof(LoginProvider);
                case ObjectPermissionsObjectType.TRANSPORTDATA_PROVIDER:
                    return typeof(Data.DataProviderConfiguration);
                case ObjectPermissionsObjectType.ROLE:
                    return typeof(EvvavioRole);
                case ObjectPermissionsObjectType.DATASOURCE:
                    return typeof(TemplateDataSource);
                default:
                    throw new InvalidCastException();
            }
        }

        /// <summary>
        /// Tests run top to bottom and the first hit wins. A type assignable to more than one
        /// listed type therefore gets the kind of the earliest check, and reordering these tests
        /// can change its result. A subclass of Clip, for example, maps to CLIP just as Clip itself
        /// does.
        /// </summary>
        public static ObjectPermissionsObjectType AccessHierarchyTypeToObjectPermissionsObjectType(Type type)
        {
            if (typeof(PlayerDefinition).IsAssignableFrom(type))
                return ObjectPermissionsObjectType.PLAYER;
            if (typeof(Clip).IsAssignableFrom(type))
                return ObjectPermissionsObjectType.CLIP;
            if (typeof(DataGroup).IsAssignableFrom(type))
                return ObjectPermissionsObjectType.FOLDER;
            if (typeof(PlaylistDefinition).IsAssignableFrom(type))
                return ObjectPermissionsObjectType.PLAYLIST;
            if (typeof(MessageCollection).IsAssignableFrom(type))
                return ObjectPermissionsObjectType.MESSAGE_COLLECTION;
            if (typeof(TransportMessageCollection).IsAssignableFrom(type))
                return ObjectPermissionsObjectType.TRANSPORT_MESSAGE_COLLECTION;
            if (typeof(FontFamily).IsAssignableFrom(type))
                return ObjectPermissionsObjectType.FONTFAMILY;
            if (typeof(LoginProvider).IsAssignableFrom(type))
                return ObjectPermissionsObjectType.LOGINPROVIDER;
            if (typeof(Data.DataProviderConfiguration).IsAssignableFrom(type))
                return ObjectPermissionsObjectType.TRANSPORTDATA_PROVIDER;
            if (typeof(EvvavioRole).IsAssignableFrom(type))
                return ObjectPermissionsObjectType.ROLE;
            if (typeof(TemplateDataSource).IsAssignableFrom(type))
                return ObjectPermissionsObjectType.DATASOURCE;
            // Unmatched types give NONE, and so does a null type, since
            // IsAssignableFrom(null) is false. This method never throws, unlike
            // ObjectPermissionsObjectTypeToAccessHierarchyType.
            return ObjectPermissionsObjectType.NONE;
        }
    }
}
