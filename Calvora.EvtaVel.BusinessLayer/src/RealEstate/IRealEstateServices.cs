/*
 * Associates player groups after a copy, using a mapping between player identifiers.
 */
namespace Calvora.EvtaVel.BusinessLayer.RealEstate
{
    public interface IRealEstateServices
    {
        Task AssociatePlayerGroupesAfterCopyAsync(Dictionary<long, long> playerIdsMapping);

    }
}
