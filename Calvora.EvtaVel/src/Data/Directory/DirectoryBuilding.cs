/*
 * Building entry whose constructor fixes Type to Building, and whose static ValidateType checks a
 * stored element type against it.
 */
namespace Calvora.EvtaVel.Data.Directory
{
    public class DirectoryBuilding : DirectoryEntry
    {
        /// <summary>
        /// True only for Building.
        /// </summary>
        public static bool ValidateType(DirectoryElementType type)
        {
            return type == DirectoryElementType.Building;
        }

        public DirectoryBuilding() : base(DirectoryElementType.Building)
        {
        }
    }
}
