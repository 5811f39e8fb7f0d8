using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using NJsonSchema.Annotations;

namespace Calvora.Common
{
    /// <summary>
    /// IsReference makes Json.NET write $id and $ref. An instance reached twice is serialized once,
    /// and cycles do not recurse.
    /// </summary>
    [JsonObject(IsReference = true)]
    [CopyRestrictions(CopyRestriction.Never, MappingRestriction.NoRestriction)]
    public abstract class BaseEntity : IBaseEntity
    {
#if OTHER_VARIANT // the cache of the other variant of GetParent below, built on types this tree lacks; not compiled
        /// <summary>
        /// Shared by all instances of a type and safe for concurrent access.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, ParentDefinition> typeParentMap = new ConcurrentDictionary<Type, ParentDefinition>();
#endif
        /// <summary>
        /// The key the services find by its attribute, e.g. to authorize an entity known only by
        /// its foreign key.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Key]
        public long Id { get; set; }

        [CopyRestrictions(CopyRestriction.Never, mappingRestriction: MappingRestriction.Never)]
        [IgnoreDataMember]
        public virtual EntityState EntityState { get; set; } = EntityState.Unknown;

        /// <summary>
        /// The Id property is found by name through reflection. A null Id yields boxed int 0, and a
        /// type without Id yields null.
        /// </summary>
        public virtual object GetIdentifier()
        {
            Type type = GetType();
            if (type.GetProperty("Id") != null)
            {
                var idObj = type.GetProperty("Id")?.GetValue(this);
                if (idObj == null)
                {
                    return 0;
                }
                else
                {
                    return idObj;
                }
            }
            return null;
        }

        /// <summary>
        /// Only a boxed long converts. Example: a long Id of 42 gives 42, but a null Id's int 0 or
        /// an int Id gives null.
        /// </summary>
        public virtual long? GetNumericIdentifier()
        {
            return GetIdentifier() as long?;
        }

        /// <summary>
        /// Does nothing when the type has no Id property.
        /// </summary>
        public virtual void SetIdentifier(object identifier)
        {
            Type type = GetType();
            if (type.GetProperty("Id") != null)
            {
                var property = type.GetProperty("Id");
                if (property != null)
                {
                    Type propertyType = property.PropertyType;
                    property.SetValue(this, UpCastValue(identifier, propertyType));
                }
            }
        }

        public virtual void ResetIdentifier()
        {
            Type type = GetType();
            if (type.GetProperty("Id") != null)
            {
                var property = type.GetProperty("Id");
                if (property != null)
                {
                    Type propertyType = property.PropertyType;
                    property.SetValue(this, GetDefaultValue(propertyType));
                }
            }
        }

        /// <summary>
        /// Converts an identifier to the Id property's type, e.g. a long to an int or a long?.
        /// </summary>
        private static object UpCastValue(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            return Convert.ChangeType(value, Nullable.GetUnderlyingType(type) ?? type);
        }

        private static object GetDefaultValue(Type type)
        {
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        public virtual void OnCreate() { }
        public virtual void OnUpdate() { }

        /// <summary>
        /// A null value plus the suffix gives just the suffix. Example: "Menu" with suffix " copy"
        /// becomes "Menu copy".
        /// </summary>
        public virtual void ApplySuffix(string suffix)
        {
            // Applies a suffix on any property of type string with a NameAttribute
            foreach (PropertyInfo propertyInfo in GetType().GetProperties())
            {
                if (typeof(string).Equals(propertyInfo.PropertyType) && propertyInfo.GetCustomAttributes(typeof(NameAttribute), false).Any())
                {
                    propertyInfo.SetValue(this, propertyInfo.GetValue(this, null) + suffix, null);
                }
            }
        }

#if OTHER_VARIANT // another variant of this method, built on types this tree lacks; not compiled
        /// <summary>
        /// ParentColumnValue defaults to "ParentId" unless a ParentKey property renames it.
        /// InheritanceColumn and ParentValue set the column and take this instance's value.
        /// </summary>
        public virtual ParentDefinition GetParent()
        {
            var thisType = GetType();
            if (typeParentMap.TryGetValue(thisType, out var parentCached))
            {
                return parentCached;
            }

            var result = new ParentDefinition { ParentColumnValue = "ParentId" };
            foreach (PropertyInfo propertyInfo in thisType.GetProperties())
            {
                var inheritanceColumnAttribute = (InheritanceColumn)propertyInfo.GetCustomAttributes(typeof(InheritanceColumn), false).FirstOrDefault();
                if (inheritanceColumnAttribute != null)
                {
                    result.ParentTableColumn = inheritanceColumnAttribute.Name;
                    if (propertyInfo.GetValue(this, null) != null)
                    {
                        result.ParentTableColumnValueList = new List<object> { propertyInfo.GetValue(this, null) };
                    }

                    continue;
                }

                var parentKeyAttribute = (ParentKey)propertyInfo.GetCustomAttributes(typeof(ParentKey), false).FirstOrDefault();
                if (parentKeyAttribute != null)
                {
                    result.ParentColumnValue = parentKeyAttribute.Name;
                    continue;
                }

                var parentValueAttribute = (ParentValue)propertyInfo.GetCustomAttributes(typeof(ParentValue), false).FirstOrDefault();
                if (parentValueAttribute != null)
                {
                    result.ParentTableColumn = parentValueAttribute.Name;
                    if (propertyInfo.GetValue(this, null) != null)
                    {
                        result.ParentTableColumnValueList = new List<object> { propertyInfo.GetValue(this, null) };
                    }
                }
            }

            // Cached only when no column or value was found, as those hold this instance's values;
            // the cached object is returned to every instance of the type.
            if (result.ParentTableColumn == null && result.ParentTableColumnValueList == null)
            {
                typeParentMap.AddOrUpdate(thisType, result, (a, b) => result);
            }

            return result;
        }
#else
        /// <summary>
        /// The first Parent or ParentContainer relation, as SharedBaseEntity finds it.
        /// </summary>
        public virtual ParentDefinition GetParent()
        {
            return SharedBaseEntity.GetParent(this);
        }
#endif

        /// <summary>
        /// Maps each entity reached through RelatedEntity and RelatedEntityList properties to the
        /// entities holding it. Without recursive, only the relations of entity itself are read.
        /// An entity already in dico is not walked again, so cycles end.
        /// </summary>
        public static Dictionary<IBaseEntity, List<IBaseEntity>> GetAllRelatedEntities(IBaseEntity entity, bool recursive = false, Dictionary<IBaseEntity, List<IBaseEntity>> dico = null)
        {
            dico ??= new Dictionary<IBaseEntity, List<IBaseEntity>>();
            if (entity == null)
            {
                return dico;
            }

            foreach (PropertyInfo propertyInfo in entity.GetType().GetProperties())
            {
                if (!Attribute.IsDefined(propertyInfo, typeof(BaseRelatedEntity)) || propertyInfo.GetIndexParameters().Length > 0)
                {
                    continue;
                }

                var value = propertyInfo.GetValue(entity);
                var relatedEntities = value is IBaseEntity single
                    ? new List<IBaseEntity> { single }
                    : (value as System.Collections.IEnumerable)?.OfType<IBaseEntity>().ToList() ?? new List<IBaseEntity>();
                foreach (var related in relatedEntities)
                {
                    if (dico.TryGetValue(related, out var holders))
                    {
                        if (!holders.Contains(entity))
                        {
                            holders.Add(entity);
                        }
                        continue;
                    }

                    dico.Add(related, new List<IBaseEntity> { entity });
                    if (recursive)
                    {
                        GetAllRelatedEntities(related, true, dico);
                    }
                }
            }

            return dico;
        }

        /// <summary>
        /// Falls back to NoRestriction when no Id entry is mapped.
        /// </summary>
        public virtual CopyRestriction GetCopyRestriction()
        {
            return this.GetType().GetProperty("Id")?.GetCustomAttribute<CopyRestrictionsAttribute>()?.CopyRestriction ?? CopyRestriction.NoRestriction;
        }

        public virtual bool Deleted { get; set; }

        /// <summary>
        /// Example output: "FontFile, EntityState = Unknown".
        /// </summary>
        public override string ToString()
        {
            return $"{GetType().Name}, EntityState = {EntityState}";
        }
    }
}
