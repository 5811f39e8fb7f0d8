/*
 * Marks a type that has a settable long Id property.
 */
namespace Calvora.Common
{
    public interface INumericalId
    {
        long Id { get; set; }
    }
}
