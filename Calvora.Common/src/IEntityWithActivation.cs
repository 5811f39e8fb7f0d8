/*
 * Marks an entity that exposes a read-only active flag.
 */
namespace Calvora.Common
{
    public interface IEntityWithActivation
    {
        bool IsActive { get; }
    }
}
