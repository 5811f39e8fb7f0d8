/*
 * Marks an entity that reports whether it contains fonts.
 */
namespace Calvora.Common
{
    public interface IEntityWithFonts
    {
        bool ContainFonts { get; }
    }
}
