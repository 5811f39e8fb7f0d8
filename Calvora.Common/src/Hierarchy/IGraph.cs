/*
 * Contracts for nodes in an access graph: IGraphAccess holds four settable permission flags, and
 * IGraphNode adds identity, name, node type, a parent link, the graph root, a child count, and
 * read-only and shared state.
 */
namespace Calvora.Common.Hierarchy
{
    public interface IGraphAccess
    {
        bool CanRead { get; set; }
        bool CanWrite { get; set; }
        bool CanDelete { get; set; }
        bool CanTraverse { get; set; }
    }

    public interface IGraphNode : IGraphAccess
    {
        AccessGraphNode Parent { get; set; }
        bool ReadOnly { get; }
        object ObjectId { get; set; }
        string Name { get; set; }
        System.Type NodeType { get; set; }
        bool Shared { get; set; }
        int GetChildCount();
        AccessGraph Root { get; set; }
        bool IsTopLevelAccountGroup { get; }
    }
}
