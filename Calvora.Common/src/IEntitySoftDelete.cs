/*
 * Marks an entity that exposes a read-only deleted flag.
 */
namespace Calvora.Common
{
    public interface IEntitySoftDelete
    {
        bool Deleted { get; }
    }
}
