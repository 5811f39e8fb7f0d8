/*
 * Builds one TransactionsProvider in its constructor. GetTransactionProviderForGroupAsync returns
 * that same instance whatever groupId it is given.
 */
using Calvora.Api.Client.RealEstate;
using Calvora.EvtaVel.BusinessLayer.RealEstate.Transactions;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iclient.Extensions.RealEstate {
    internal class TransactionsProviderFactory : ITransactionsProviderFactory {
        private readonly ITransactionsProvider transactionsProvider;

        public TransactionsProviderFactory(ITransactionsClient transactionsClient) {
            transactionsProvider = new TransactionsProvider(transactionsClient);
        }

        public Task<ITransactionsProvider> GetTransactionProviderForGroupAsync(long groupId) {
            return Task.FromResult(transactionsProvider);
        }
    }
}
