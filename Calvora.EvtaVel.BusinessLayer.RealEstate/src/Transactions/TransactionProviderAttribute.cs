/*
 * Tags a class with a provider name, which the transactions factory compares with a group
 * provider's MainProvider value to pick an implementation.
 */
using System;

namespace Calvora.EvtaVel.BusinessLayer.RealEstate.Transactions
{
    public class TransactionProviderAttribute : Attribute
    {
        public string ProviderName { get; set; }

        public TransactionProviderAttribute(string providerName)
        {
            ProviderName = providerName;
        }
    }
}
