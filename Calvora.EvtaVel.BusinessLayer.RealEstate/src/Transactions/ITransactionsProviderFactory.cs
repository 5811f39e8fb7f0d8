using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.RealEstate.Transactions
{
    /// <summary>
    /// Factory class responsible for returning a transactions provider based on the group type
    /// </summary>
    public interface ITransactionsProviderFactory
    {
        /// <summary>
        /// Gets an instance of the corresponding transactions provider
        /// </summary>
        /// <param name="groupId">The group id</param>
        Task<ITransactionsProvider> GetTransactionProviderForGroupAsync(long groupId);
    }
}
