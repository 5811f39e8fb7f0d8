/*
 * Leaf access object that names one entity by numeric id and entity type. Its constructor throws
 * InvalidCastException for a type that does not implement IBaseEntity.
 */
using System;

namespace Calvora.Common.Hierarchy
{
    public class GenericAccessObject : AccessObjectNode
    {

        public GenericAccessObject() : base()
        {

        }
        public GenericAccessObject(long id, Type nodeType)
        {
            AccessCommon.EnsureIsBaseEntity(nodeType);
            ObjectId = id;
            NodeType = nodeType;
        }
    }
}
