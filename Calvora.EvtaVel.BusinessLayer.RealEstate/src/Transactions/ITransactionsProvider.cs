using System.Threading.Tasks;
using Calvora.EvtaVel.Data.RealEstate;

namespace Calvora.EvtaVel.BusinessLayer.RealEstate.Transactions
{
    /// <summary>
    /// Provider responsible for getting the transactions for a given group
    /// </summary>
    public interface ITransactionsProvider
    {
        /// <summary>
        /// Gets the transaction for the given office
        /// </summary>
        /// <param name="officeCode">The office code</param>
        /// <param name="request">The request</param>
        Task<TransactionsList> GetTransactionsForOfficeAsync(string officeCode, TransactionsProviderRequest request);
    }
}
