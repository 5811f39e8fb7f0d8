/*
 * Base of the access tree's nodes. It holds an object id, name and key, the entity type the node
 * stands for, permission flags and licence flags, all serialized by Json.NET under short names
 * with default values left out. The node type is never written directly: before serialization it
 * is copied into _Type as a full type name, and after deserialization it is rebuilt from _Type. An
 * absent name stands for AccountGroup.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace Calvora.Common.Hierarchy
{
    public abstract class AccessObjectNode
    {
        [IgnoreDataMember]
        public AccessGraphNode Parent { get; set; }
        [JsonProperty(PropertyName = "oid")]
        public object ObjectId { get; set; }

        [JsonProperty(PropertyName = "k", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Key { get; set; }

        [JsonProperty(PropertyName = "na", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Name { get; set; }
        /// <summary>
        /// Every assignment goes through EnsureIsBaseEntity, so a type that does not implement
        /// IBaseEntity throws InvalidCastException, while null is accepted.
        /// </summary>
        [IgnoreDataMember]
        public Type NodeType
        {
            get
            {
                return nodeType;
            }
            set
            {
                AccessCommon.EnsureIsBaseEntity(value);
                nodeType = value;
            }
        }

        [JsonProperty(PropertyName = "shared", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool Shared { get; set; }

        public virtual int GetChildCount()
        {
            return 0;
        }

        /// <summary>
        /// True only when reading is allowed and both writing and deleting are not. Example:
        /// CanRead true, CanWrite false and CanDelete false give true. With CanRead false the
        /// result is false whatever the other flags are.
        /// </summary>
        [IgnoreDataMember]
        public virtual bool ReadOnly => CanRead && !CanWrite && !CanDelete;
        [JsonProperty(PropertyName = "cr", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool CanRead { get; set; }
        [JsonProperty(PropertyName = "cw", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool CanWrite { get; set; }
        [JsonProperty(PropertyName = "cd", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool CanDelete { get; set; }
        [JsonProperty(PropertyName = "ct", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool CanTraverse { get; set; }

        /// <summary>
        /// The licence flags are written as l1 to l8 and, like the permission flags, are left out
        /// of the JSON when false.
        /// </summary>
        [JsonProperty(PropertyName = "l1", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool HasFreeTrialLicence { get; set; }
        [JsonProperty(PropertyName = "l2", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool HasStarterLicence { get; set; }
        [JsonProperty(PropertyName = "l3", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool HasProLicence { get; set; }
        [JsonProperty(PropertyName = "l4", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool HasPremiumLicence { get; set; }
        [JsonProperty(PropertyName = "l5", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool HasRealEstateStarterLicence { get; set; }
        [JsonProperty(PropertyName = "l6", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool HasRealEstateProLicence { get; set; }
        [JsonProperty(PropertyName = "l7", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool HasRealEstatePremiumLicence { get; set; }
        [JsonProperty(PropertyName = "l8", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool HasRealEstateInteractiveLicence { get; set; }
        [JsonProperty(PropertyName = "dr", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int DaysRemaining { get; set; }
        /// <summary>
        /// IsActive has no JsonProperty attribute, so it keeps its own name in JSON and has no
        /// per-property default-value rule.
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// Public field that carries the node type's full name through serialization. It is null
        /// for AccountGroup, so the "t" entry is then left out.
        /// </summary>
        [JsonProperty(PropertyName = "t", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string _Type;
        /// <summary>
        /// Backing field for NodeType. The serialization callbacks assign it directly, without
        /// going through the IBaseEntity check.
        /// </summary>
        [IgnoreDataMember]
        private Type nodeType;

        /// <summary>
        /// Runs before serialization and expects nodeType to be set, because a null node type makes
        /// the FullName access throw.
        /// </summary>
        [OnSerializing]
        internal void OnSerializingMethod(StreamingContext context)
        {
            _Type = this.nodeType != typeof(AccountGroup) ? this.nodeType.FullName : null;
        }
        /// <summary>
        /// Runs after deserialization and resolves _Type through ReflectionUtils.GetTypeFromString
        /// with true as its second argument. A missing or empty _Type restores AccountGroup,
        /// matching the null that OnSerializingMethod writes for it.
        /// </summary>
        [OnDeserialized]
        internal void OnDeserializedMethod(StreamingContext context)
        {
            if (!string.IsNullOrEmpty(_Type))
            {
                this.nodeType = ReflectionUtils.GetTypeFromString(_Type, true);

            }
            else
            {
                this.nodeType = typeof(AccountGroup);
            }
        }
    }
}
