/*
 * Holds real estate settings as plain get/set properties: a base files path and two boolean
 * switches.
 */
namespace Calvora.EvtaVel.BusinessLayer.RealEstate
{
    public class RealEstateSettings
    {
        public string BaseFilesPath { get; set; }
        public bool IncludeLatestListingsWithAgents { get; set; }
        public bool UseUrlAsPicturePath { get; set; }
    }
}
