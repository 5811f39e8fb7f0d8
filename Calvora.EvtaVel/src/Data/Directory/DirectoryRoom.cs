/*
 * Room entry whose constructor sets Type to Room; BuildingId is nullable, so a room can have no
 * building set.
 */
namespace Calvora.EvtaVel.Data.Directory
{
    public class DirectoryRoom : DirectoryEntry
    {
        /// <summary>
        /// True only for Room.
        /// </summary>
        public static bool ValidateType(DirectoryElementType type)
        {
            return type == DirectoryElementType.Room;
        }

        public DirectoryRoom() : base(DirectoryElementType.Room)
        {
        }

        public long? BuildingId { get; set; }
    }
}
