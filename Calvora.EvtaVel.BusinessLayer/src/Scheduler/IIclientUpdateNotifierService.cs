using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Scheduler
{
    /// <summary>
    /// Notifies the Iclient app of changes in external data so it can refresh its local cache.
    /// </summary>
    public interface IIclientUpdateNotifierService
    {
        /// <summary>
        /// Notify the Iclient about a change in external data.
        /// This will typically trigger a cache refresh on the Iclient side.
        /// </summary>
        Task UpdateExternalDataAsync(ExternalDataUpdateInfo info);
    }
}
