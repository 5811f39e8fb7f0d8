namespace Calvora.EvtaVel.BusinessLayer.Licences
{
    /// <summary>
    /// Licence tiers, stored as a player's LicenceTypeId; 0 means no licence assigned.
    /// </summary>
    public enum LicenceTypes
    {
        FreeTrial = 1,
        Starter = 2,
        Pro = 3,
        Premium = 4,
        RealEstateStarter = 5,
        RealEstatePro = 6,
        RealEstatePremium = 7,
        RealEstateInteractive = 8
    }
}
