/*
 * Plain holder of the read, write, delete and traverse flags, with no other state.
 */
namespace Calvora.Common.Hierarchy
{
    public class SimpleGraphAccess : IGraphAccess
    {
        public bool CanRead { get; set; }
        public bool CanWrite { get; set; }
        public bool CanDelete { get; set; }
        public bool CanTraverse { get; set; }

        public SimpleGraphAccess() { }
    }
}
