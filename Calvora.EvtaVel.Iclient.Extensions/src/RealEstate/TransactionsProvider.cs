/*
 * Fetches an office's transactions from the remote transactions client, always using the group
 * held in RealEstateExtension.GroupId. That value is -1 until startup resolves a group.
 */
using Calvora.Api.Client.RealEstate;
using Calvora.EvtaVel.BusinessLayer.RealEstate.Transactions;
using Calvora.EvtaVel.Data.RealEstate;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iclient.Extensions.RealEstate {
    internal class TransactionsProvider : ITransactionsProvider {
        private readonly ITransactionsClient transactionsClient;

        public TransactionsProvider(ITransactionsClient transactionsClient) {
            this.transactionsClient = transactionsClient;
        }
        public Task<TransactionsList> GetTransactionsForOfficeAsync(string officeCode, TransactionsProviderRequest request) {
            return transactionsClient.GetTransactionsForOfficeAsync(RealEstateExtension.GroupId, officeCode, request);
        }
    }
}
