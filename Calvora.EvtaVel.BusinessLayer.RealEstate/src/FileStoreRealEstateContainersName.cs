/*
 * Holds the file-store container name used for real-estate files.
 */
namespace Calvora.EvtaVel.BusinessLayer.RealEstate
{
    public static class FileStoreRealEstateContainersName
    {
        public static readonly string ImmoFiles = "RealEstate-immofiles";
    }
}
