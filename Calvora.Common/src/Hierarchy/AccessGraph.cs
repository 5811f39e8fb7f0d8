/*
 * Root node of an access tree, carrying the main account group id and a permissions map. Nodes
 * whose Root points at it set its HasChanged flag when children are added or removed through Add,
 * AddRange or Delete.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Calvora.Common.Hierarchy
{
    public class AccessGraph : AccessGraphNode
    {

        [JsonProperty(PropertyName = "mag", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long MainAccountGroupId { get; set; }

        [JsonProperty(PropertyName = "pm", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Dictionary<long, KeyValuePair<string, string>> Permissions { get; set; } = new System.Collections.Generic.Dictionary<long, System.Collections.Generic.KeyValuePair<string, string>>();
        [IgnoreDataMember]
        public override AccessGraph Root { get; set; }

        public AccessGraph()
        {
            this.Root = this;
        }
        [IgnoreDataMember]
        public bool HasChanged { get; set; } = false;

        /// <summary>
        /// Builds a graph node that shares the parent's Root, or becomes its own root when parent
        /// is null or has no Root. The node is not added to parent.Nodes. It is marked top level
        /// when its parent is an AccountGroup node sitting directly under a root, that is, when the
        /// parent's parent has no parent.
        /// </summary>
        public AccessGraph(AccessGraphNode parent, string name, object id, bool canTraverse = false, Type nodeType = null)
        {
            this.Root = parent?.Root ?? this;
            this.Parent = parent;
            NodeType = nodeType ?? typeof(AccountGroup);
            Name = name;
            ObjectId = id; CanTraverse = canTraverse;
            IsTopLevelAccountGroup = this.Parent?.NodeType == typeof(AccountGroup) && this.Parent?.Parent?.Parent == null;
        }

        /// <summary>
        /// Searches using AccountGroup as the node type.
        /// </summary>
        public AccessGraphNode SearchById(Object id)
        {
            return SearchById(id, typeof(AccountGroup));
        }

    }
}
