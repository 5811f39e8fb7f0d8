/*
 * Chooses a transactions provider for a group. It reads the MainProvider name of the group's
 * provider from the database and looks for a type whose TransactionProviderAttribute carries that
 * exact name. It then asks the service provider for an instance of that type. Each failed step
 * returns null, so callers must handle null.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Calvora.DAL.RealEstate.Entities;
using Calvora.Common;
using Microsoft.EntityFrameworkCore;

namespace Calvora.EvtaVel.BusinessLayer.RealEstate.Transactions
{
    public class TransactionsProviderFactory : ITransactionsProviderFactory
    {
        private readonly SyneRioDataContext context;
        private readonly IServiceProvider serviceProvider;

        public TransactionsProviderFactory(SyneRioDataContext context, IServiceProvider serviceProvider)
        {
            this.context = context;
            this.serviceProvider = serviceProvider;
        }

        public async Task<ITransactionsProvider> GetTransactionProviderForGroupAsync(long groupId)
        {
            // This returns null when no group has this id, and also when the provider's
            // MainProvider is null or empty.
            var mainProvider = await context.Groupes.Where(g => g.Id == groupId).Select(g => g.Provider.MainProvider).FirstOrDefaultAsync();
            if (string.IsNullOrEmpty(mainProvider))
                return null;
            // The name match is an exact, case-sensitive string comparison. Inherited attributes
            // are ignored. If several types carry the same name, the first one found wins.
            Type type = ReflectionUtils.GetTypes().Where(t => (t.GetCustomAttributes(typeof(TransactionProviderAttribute), false).FirstOrDefault() as TransactionProviderAttribute)?.ProviderName == mainProvider).FirstOrDefault();
            if (type == null)
                return null;

            // The result is null if the type is not registered with the service provider or does
            // not implement ITransactionsProvider.
            return serviceProvider.GetService(type) as ITransactionsProvider;
        }
    }
}
