/*
 * Carries the state of one entity copy run: the source entity, every entity found with its
 * original key, which ones are copied, referenced or ignored, group lookups, shares and stage
 * timings. UpdateMapping requires AllEntities and Mapping to be set and every entry of BeingCopied
 * to appear in AllEntities. It records old key to current identifier pairs in Mapping, type by
 * type up each entity's inheritance chain. It then passes the collected shares to Mapping and logs
 * its elapsed time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Calvora.Common;
using Calvora.EvtaVel;
using Calvora.EvtaVel.BusinessLayer.MediaConversion;
using Calvora.EvtaVel.BusinessLayer;

namespace Calvora.EvtaVel.BusinessLayer.Common
{
    public class CopyOptions
    {
        public Dictionary<object, (object Key, IBaseEntity Entity, List<IBaseEntity> EntityList)> AccountGroups { get; internal set; } = new Dictionary<object, (object Key, IBaseEntity Entity, List<IBaseEntity> EntityList)>();
        public Dictionary<object, (object Key, IBaseEntity Entity, List<IBaseEntity> EntityList)> DataGroups { get; internal set; } = new Dictionary<object, (object Key, IBaseEntity Entity, List<IBaseEntity> EntityList)>();

        public IBaseEntity SourceEntity { get; set; }
        public List<(object Key, IBaseEntity Entity, List<IBaseEntity> AsChildOf)> AllEntities { get; set; }
        public List<Type> BlockedTypes { get; set; }
        public AccountGroupWithChildren MainAccountGroup { get; set; }
        public EntitiesMapping Mapping { get; set; }
        public bool PreferReference { get; set; }
        public long TargetAccountGroupId { get; set; }
        public bool IsExport { get; set; }

        public Dictionary<IBaseEntity, long> FilesToOriginalId { get; internal set; } = new Dictionary<IBaseEntity, long>();
        public Dictionary<IBaseEntity, long> PointsToOriginalId { get; internal set; } = new Dictionary<IBaseEntity, long>();

        public string Suffix { get; set; }

        /// <summary>
        /// Benchmark.Add throws on a duplicate key, so a second call throws unless
        /// "PopulateMapping" has been removed first.
        /// </summary>
        public void UpdateMapping()
        {
            foreach (var copiedEntity in BeingCopied)
            {
                // IBaseEntity is an interface, so == compares references. First throws when the
                // entity is missing from AllEntities.
                var originalkey = AllEntities.Where(c => c.Entity == copiedEntity).Select(c => c.Key).First();

                var copyEntity = true;
                var type = copiedEntity.GetType();
                var copyRestrictionsAttribute = type.GetCustomAttribute<CopyRestrictionsAttribute>();
                // Types without the attribute count as always copied with no mapping restriction.
                var copyRestriction = copyRestrictionsAttribute?.CopyRestriction ?? CopyRestriction.Always;
                var mappingRestriction = copyRestrictionsAttribute?.MappingRestriction ?? MappingRestriction.NoRestriction;

                switch (mappingRestriction)
                {
                    case MappingRestriction.Never:
                        continue;
                    case MappingRestriction.Always:
                        break;
                    default:
                        // With no mapping restriction, only always-copied types are mapped, plus
                        // data groups and account groups whatever their copy restriction.
                        if (copyRestriction != CopyRestriction.Always &&
                            !typeof(DataGroup).IsAssignableFrom(copiedEntity.GetType()) &&
                            !typeof(AccountGroup).IsAssignableFrom(copiedEntity.GetType()))
                            continue;
                        break;
                }

                var objectKey = copiedEntity.GetIdentifier();

                // Example: for C deriving from B, which derives from BaseEntity, with key 5 now
                // 12, a mapping is added for C, then for B because its base is BaseEntity. The
                // walk then stops at BaseEntity.
                while (type != null && type != typeof(BaseEntity) && type != typeof(LinkBaseEntity) && type != typeof(object))
                {
                    // The attribute is matched by name alone, so any attribute class named
                    // KnownTypeAttribute qualifies. Unchanged keys add no mapping at any level.
                    if (!objectKey.Equals(originalkey) && (copyEntity || (type.CustomAttributes.Any(a => a.AttributeType.Name == "KnownTypeAttribute")
                        || type.BaseType == typeof(BaseEntity))))
                        Mapping.AddMapping(originalkey, objectKey, type);
                    copyEntity = false;
                    type = type.BaseType;
                }
            }
            Mapping.Shares = Shares;
            // The entry covers time since Stopwatch was last restarted; restarting lets the next
            // stage measure only its own span.
            Benchmark.Add("PopulateMapping", Stopwatch.Elapsed.TotalSeconds);
            Stopwatch.Restart();
        }

        public Stopwatch Stopwatch { get; private set; } = new Stopwatch();
        public Dictionary<string, double> Benchmark { get; private set; } = new Dictionary<string, double>();

        public List<AccountGroupObjectSpecialPermission> Shares { get; set; } = new List<AccountGroupObjectSpecialPermission>();
        public Dictionary<long, List<AccountGroupObjectSpecialPermission>> SharesToPatch { get; set; } = new Dictionary<long, List<AccountGroupObjectSpecialPermission>>();
        public List<PropertyInfo> PropertiesToCopy { get; set; } = new List<PropertyInfo>();
        public List<IBaseEntity> BeingCopied { get; set; } = new List<IBaseEntity>();
        public List<IBaseEntity> BeingReferenced { get; set; } = new List<IBaseEntity>();
        public List<IBaseEntity> Ignored { get; set; } = new List<IBaseEntity>();
    }
}
