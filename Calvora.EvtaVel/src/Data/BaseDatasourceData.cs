/*
 * Base for data a datasource produces. It exposes a unique identifier, a data identifier, a cache
 * flag and a LastUpdate timestamp, and asks each subclass to report which entities it uses. The
 * report maps a type's full name to a list of identifiers. It is filled through the two
 * AddEntityUsage helpers, which create lists on demand and skip identifiers already present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Calvora.Common;
using Calvora.EvtaVel.Alerts;
using Newtonsoft.Json;

namespace Calvora.EvtaVel.Data
{
    public abstract class BaseDatasourceData : IDatasourceData
    {
        [IgnoreDataMember]
        public abstract string UniqueIdentifier { get; }


        public abstract IDictionary<string, ICollection<object>> GetEntitiesInUse();

        [IgnoreDataMember]
        public virtual string DataIdentifier => "";


        public bool CanCache { get; set; } = true;

        [ModificationDateAttribute()]
        [DataMember]
        public DateTimeOffset LastUpdate { get; set; }

        protected void AddEntityUsage(IDictionary<string, ICollection<object>> list, IBaseEntity entity, bool checkFiles = false)
        {
            var type = entity.GetType();
            // The identifier is recorded under the concrete type's full name. It is then recorded
            // again under each type in the inheritance tree that declares KnownTypeAttribute
            // itself, so an entity whose base class carries KnownType is listed under both names.
            AddEntityUsage(list, type.FullName, entity.GetIdentifier());
            foreach (var knownType in ReflectionUtils.GetInheritanceTree(type))
            {
                if (knownType.GetCustomAttributes(typeof(KnownTypeAttribute), false).Any())
                {
                    AddEntityUsage(list, knownType.FullName, entity.GetIdentifier());
                }
            }

            if (checkFiles)
            {
                // With checkFiles, related entities are gathered and only Files.File ones are
                // kept; their numeric identifiers, not GetIdentifier values, are listed under the
                // File type name.
                foreach (var file in BaseEntity.GetAllRelatedEntities(entity, true, null).Keys.Where(e => e is Files.File).Select(e => e.GetNumericIdentifier()))
                {
                    AddEntityUsage(list, typeof(Files.File).FullName, file);
                }
            }
        }

        protected void AddEntityUsage(IDictionary<string, ICollection<object>> list, string type, object identifier)
        {
            if (!list.ContainsKey(type))
            {
                list.Add(type, new List<object>());
            }
            // Contains uses Equals, so a repeated identifier, or a type reached twice through the
            // tree, is stored once.
            if (!list[type].Contains(identifier))
            {
                list[type].Add(identifier);
            }
        }
    }
}
