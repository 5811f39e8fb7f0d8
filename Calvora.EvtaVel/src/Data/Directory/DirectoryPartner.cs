/*
 * Partner entry, typed Partner on construction; an offer can name one through its optional
 * PartnerId.
 */
namespace Calvora.EvtaVel.Data.Directory
{
    public class DirectoryPartner : DirectoryEntry
    {
        /// <summary>
        /// True only for Partner.
        /// </summary>
        public static bool ValidateType(DirectoryElementType type)
        {
            return type == DirectoryElementType.Partner;
        }

        public DirectoryPartner() : base(DirectoryElementType.Partner)
        {
        }
    }
}
