/*
 * Node of the access tree. Each node owns its child list, knows its parent through Parent, and
 * reaches the shared root through Root; paths, flat views and searches are built by walking these
 * links. Add, AddRange and Delete set the root's HasChanged flag, but editing the Nodes list
 * directly does not.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Calvora.Common.Hierarchy
{
    public class AccessGraphNode : AccessObjectNode, IGraphNode, IGraphAccess
    {

        public override int GetChildCount()
        {
            return Nodes.Count();
        }

        [IgnoreDataMember]
        public virtual AccessGraph Root { get; set; }

        [JsonProperty(PropertyName = "tl", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool IsTopLevelAccountGroup { get; protected set; }
        
        public long? ParentModelId { get; set; }
        public int HLevel { get; set; }
        public int FileType { get; set; }

        /// <summary>
        /// Joins names from the top-level node down to this one, leaving out the root's own name.
        /// Example: for root, then "A", then "B", node B gives "/A/B". A node with no parent gives
        /// "/" followed by its own name.
        /// </summary>
        public string HPath
        {
            get
            {
                if (Parent?.Parent != null)
                {
                    return Parent.HPath + "/" + Name;
                }
                else
                {
                    return "/" + Name;
                }
            }
        }
        /// <summary>
        /// Rebuilt by a full walk of the subtree on every read.
        /// </summary>
        [IgnoreDataMember]
        public IEnumerable<AccessGraphNode> FlatHierarchy { get { return GetChildrenFullDepth(); } }
        [JsonProperty(PropertyName = "no", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<AccessGraphNode> Nodes { get; set; }

        /// <summary>
        /// Sets an AccountGroup node type and an empty child list. Parent is not set here.
        /// </summary>
        public AccessGraphNode(AccessGraph root, string name, long id) : base()
        {
            NodeType = typeof(AccountGroup);
            Name = name;
            ObjectId = id;
            Root = root;
            Nodes = new List<AccessGraphNode>();

        }

        /// <summary>
        /// ObjectId starts at -1, which SearchById compares as the text "-1".
        /// </summary>
        protected AccessGraphNode() : base()
        {
            NodeType = typeof(AccountGroup);
            ObjectId = -1; Nodes = new List<AccessGraphNode>();
        }

        /// <summary>
        /// HasChanged is only set when Root is set, so a node without a Root records no change.
        /// </summary>
        public void Add(AccessGraphNode node)
        {
            Nodes.Add(node);
            if (Root != null)
            {
                Root.HasChanged = true;
            }
        }

        public void AddRange(params AccessGraphNode[] nodeList)
        {
            Nodes.AddRange(nodeList);
            if (Root != null)
            {
                Root.HasChanged = true;
            }
        }

        public void Delete(AccessGraphNode node)
        {
            Nodes.Remove(node);
            if (Root != null)
            {
                Root.HasChanged = true;
            }
        }

        public virtual IEnumerable<AccessGraphNode> GetChildren()
        {
            return Nodes;
        }

        /// <summary>
        /// Compares ids by their ToString text, so a long 5 matches an int 5 or the string "5". A
        /// node matches when its NodeType equals nodeType or is a base type or interface of it, and
        /// the first match in pre-order wins. A null nodeType matches nothing. A null id throws
        /// once there is a node to compare against.
        /// </summary>
        public AccessGraphNode SearchById(Object id, Type nodeType)
        {
            AccessCommon.EnsureIsBaseEntity(nodeType);
            return FlatHierarchy.FirstOrDefault(o => o.ObjectId.ToString() == id.ToString() && o.NodeType.IsAssignableFrom(nodeType));
        }

        /// <summary>
        /// Pre-order walk in which each child is followed by its whole subtree. Example: children A
        /// (with child A1) and B give A, A1, B. The node itself is not included, and a new list is
        /// built on every call.
        /// </summary>
        public IEnumerable<AccessGraphNode> GetChildrenFullDepth()
        {
            List<AccessGraphNode> arrayList = new List<AccessGraphNode>();
            foreach (AccessGraphNode current in Nodes)
            {
                arrayList.Add(current);
                arrayList.AddRange(current.GetChildrenFullDepth());
            }
            return arrayList;
        }

        /// <summary>
        /// Copies only the four permission flags from the other node. Licence flags, ids and names
        /// are left unchanged.
        /// </summary>
        public void SetPermission(AccessGraphNode graph)
        {
            SetPermission(graph.CanDelete, graph.CanRead, graph.CanTraverse, graph.CanWrite);
        }
        public void SetPermission(bool canDelete, bool canRead, bool canTraverse, bool canWrite)
        {
            CanDelete = canDelete;
            CanRead = canRead;
            CanTraverse = canTraverse;
            CanWrite = canWrite;
        }
    }
}
