/*
 * Declares provider interfaces. RealEstateClip's attributes pick one of the three clip interfaces
 * by sub type, and all three yield the same data base type; the component interface yields
 * RealEstateGroupData.
 */
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.RealEstate;

namespace Calvora.EvtaVel.Playlist.Clips
{
    /// <summary>
    /// Picked for the RealEstateTransactionCount sub type.
    /// </summary>
    public interface IRealEstateClipTransactionsDataProvider : IClipDataProvider<RealEstateClip, BaseRealEstateTransactionsDatasourceData>
    {
    }

    public interface IRealEstateClipTopAgentsDataProvider : IClipDataProvider<RealEstateClip, BaseRealEstateTransactionsDatasourceData>
    {
    }

    public interface IRealEstateClipTopOfficesDataProvider : IClipDataProvider<RealEstateClip, BaseRealEstateTransactionsDatasourceData>
    {
    }

    public interface IRealEstateComponentDataProvider : IComponentDataProvider<RealEstateComponent, RealEstateGroupData>
    {
    }
}
