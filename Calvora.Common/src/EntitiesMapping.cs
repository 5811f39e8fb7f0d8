using System;
using System.Collections.Generic;

namespace Calvora.Common
{
    /// <summary>
    /// Identifiers given to entities by a copy: for each type, the original identifier and the
    /// identifier of its copy. A later copy into the same target passes it back, so entities
    /// already copied are referenced instead of copied again.
    /// </summary>
    public class EntitiesMapping
    {
        /// <summary>
        /// Keyed by the type's full name, then by the original identifier as text, so the mapping
        /// goes through JSON unchanged.
        /// </summary>
        public Dictionary<string, Dictionary<string, object>> Mappings { get; set; } = new Dictionary<string, Dictionary<string, object>>();

        public List<AccountGroupObjectSpecialPermission> Shares { get; set; }

        public void AddMapping(object originalKey, object newKey, Type type)
        {
            if (!Mappings.TryGetValue(type.FullName, out var typeMappings))
            {
                typeMappings = new Dictionary<string, object>();
                Mappings[type.FullName] = typeMappings;
            }
            typeMappings[originalKey.ToString()] = newKey;
        }

        /// <summary>
        /// Gives the identifier of the copy of the entity of that type and original identifier.
        /// Returns false, leaving newKey as it was, when none is known.
        /// </summary>
        public bool GetNewEntity<T>(Type type, object originalKey, ref T newKey)
        {
            if (originalKey == null || !Mappings.TryGetValue(type.FullName, out var typeMappings)
                || !typeMappings.TryGetValue(originalKey.ToString(), out var value) || value == null)
            {
                return false;
            }
            newKey = value is T typed ? typed : (T)Convert.ChangeType(value, typeof(T));
            return true;
        }
    }
}
