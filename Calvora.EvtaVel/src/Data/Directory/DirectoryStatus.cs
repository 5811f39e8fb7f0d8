/*
 * Status entry, typed Status on construction; a dock can refer to one through its optional
 * StatusId.
 */
namespace Calvora.EvtaVel.Data.Directory
{
    public class DirectoryStatus : DirectoryEntry
    {
        /// <summary>
        /// True only for Status.
        /// </summary>
        public static bool ValidateType(DirectoryElementType type)
        {
            return type == DirectoryElementType.Status;
        }

        public DirectoryStatus() : base(DirectoryElementType.Status)
        {
        }
    }
}
