/*
 * Category entry, typed Category on construction; other entries link to categories through
 * DirectoryEntryCategory rows that point at one by DirectoryCategoryId.
 */
namespace Calvora.EvtaVel.Data.Directory
{
    public class DirectoryCategory : DirectoryEntry
    {
        /// <summary>
        /// True only for Category.
        /// </summary>
        public static bool ValidateType(DirectoryElementType type)
        {
            return type == DirectoryElementType.Category;
        }

        public DirectoryCategory() : base(DirectoryElementType.Category)
        {
        }
    }
}
