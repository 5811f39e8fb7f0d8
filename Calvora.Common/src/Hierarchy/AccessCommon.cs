/*
 * Checks that a type is an entity type before access nodes store it.
 */
using System;
using System.Linq;

namespace Calvora.Common.Hierarchy
{
    internal static class AccessCommon
    {
        /// <summary>
        /// A null type passes without error. Any other type must list IBaseEntity among its
        /// interfaces, or InvalidCastException is thrown.
        /// </summary>
        public static void EnsureIsBaseEntity(Type type)
        {
            if (type == null)
            {
                return;
            }
            if (!type.GetInterfaces().Contains(typeof(IBaseEntity)))
            {
                throw new InvalidCastException(type.FullName + " does not implement interface IBaseEntity");
            }
        }
    }
}
