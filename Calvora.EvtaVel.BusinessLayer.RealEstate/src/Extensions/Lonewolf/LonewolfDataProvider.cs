using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Caching;
using Calvora.EvtaVel.BusinessLayer.RealEstate.Transactions;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.RealEstate;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.RealEstate.Offices;
using Calvora.RealEstate.Transactions;


namespace Calvora.EvtaVel.BusinessLayer.RealEstate.Extensions.Lonewolf
{
    [DataProviderDefinition("Lonewolf", "98e6bfee-8dc3-428b-80b3-4c2265b7f5a5", false)]
    public class LonewolfDataProvider : BaseDataProvider, IRealEstateClipTopOfficesDataProvider,
        IRealEstateClipTopAgentsDataProvider, IRealEstateClipTransactionsDataProvider
    {
        private readonly ITransactionsProviderFactory transactionsProviderFactory;
        private readonly ICachingStore cachingStore;

        public const string NAME = "Lonewolf";

        public LonewolfDataProvider(ITransactionsProviderFactory transactionsProviderFactory, ICachingStore cachingStore,
            ICalvoraLogger logger) : base(logger)
        {
            this.transactionsProviderFactory = transactionsProviderFactory;
            this.cachingStore = cachingStore;
        }

        /// <summary>
        /// Builds the provider request from the clip's filters and dynamic fields, loads the
        /// transactions and wraps them for the clip's subtype. Any other subtype gets null.
        /// </summary>
        public async Task<BaseRealEstateTransactionsDatasourceData?> GetDataForClipAsync(RealEstateClip clip,
            IServiceProvider serviceProvider)
        {
            TransactionsProviderRequest request = new TransactionsProviderRequest();
            // A missing or non-numeric Days filter leaves NumberOfTransactionDays at its default.
            if (int.TryParse(clip.Filters.FirstOrDefault(f => f.ObjectType == ImmoFilterObjectType.TRANSACTIONS_NUMBER_DAYS)?.FilterValue,
                    out int numberOfDays))
            {
                request.NumberOfTransactionDays = numberOfDays;
            }

            //If the GetYTDTotals boolean parameter is present, fetch overall totals for the year
            //otherwise YTDtotals will be calculated using the numberOfTransactionDays 
            //with the full year statistics only taking into account the transactions of the last X days of the year
            request.GetYTDTotals =
                clip.ClipDynamicFieldList.FirstOrDefault(f => f.Definition.Name == "YTDTotals")?.Value == "1";
            var getYTDTotals = request.GetYTDTotals;

            // PlaylistFilterData value "2" asks for the yearly top agent and "1" for the period
            // one. When both are set, the year branch below wins.
            request.GetTopAgentYear = clip.ClipDynamicFieldList.FirstOrDefault(f =>
                                          f.Definition.Name == "TopAgentYear")?.Value == "1" ||
                                      clip.Filters.FirstOrDefault(f => f.ObjectType == ImmoFilterObjectType.TOP_AGENTS_PERIOD_TYPE)?
                                          .FilterValue == "2";

            request.GetTopAgentMonth = clip.ClipDynamicFieldList.FirstOrDefault(f =>
                                           f.Definition.Name == "TopAgentPeriod")?.Value == "1" ||
                                       clip.Filters.FirstOrDefault(f => f.ObjectType == ImmoFilterObjectType.TOP_AGENTS_PERIOD_TYPE)?
                                           .FilterValue == "1";

            //If the user wants the total amount of money made
            //or the top agent by sales volume, we must calculate the transaction volume while fetching the transactions
            if (request.GetTopAgentYear)
            {
                request.CalculateTransactionVolumes = true;
                // Only the local flag is raised and request.GetYTDTotals keeps the clip's own
                // setting, so the cache key is unchanged while the fetch still starts on January
                // 1.
                getYTDTotals = true;
            }
            else if (request.GetTopAgentMonth)
            {
                request.CalculateTransactionVolumes = true;
                if (!getYTDTotals)
                {
                    //We don't want the YTD totals, so if the Number of days overlaps with
                    //the beginning of the year, we should take into account only this
                    //month's transactions for the calculation of the top agent
                    //as there wasn't enough commission made or the beginning of the year,
                    //o we must set the time stamp to fetch only from the beginning of the month
                    if (request.NumberOfTransactionDays > DateTime.Now.Day)
                    {
                        var date = new DateTimeOffset(DateTimeOffset.Now.Year, DateTime.Now.Month, 1, 0, 0, 0,
                            DateTimeOffset.Now.Offset);
                        request.LastTimeStamp = date;
                        request.GetTotalsOnlySinceDate = date;
                    }
                }
            }

            // The month branch above only sets dates when this flag is false, so the two starts
            // never both apply.
            if (getYTDTotals) //If the full year's statistics must be taken into account
            {
                //We must filter transactions by date since the beginning of the year
                var date = new DateTimeOffset(DateTimeOffset.Now.Year, 1, 1, 0, 0, 0, DateTimeOffset.Now.Offset);
                request.LastTimeStamp = date;
                request.GetTotalsOnlySinceDate = date;
            }

            // MinValue means no branch above set a start, so a rolling window is used: 7 days
            // gives now minus 7 days.
            if (request.LastTimeStamp == DateTimeOffset.MinValue)
            {
                request.LastTimeStamp = DateTimeOffset.Now.AddDays(request.NumberOfTransactionDays * -1);
            }

            TransactionsList transactionsList = await GetTransactionsAsync(clip, request);

            switch (clip.ClipSubType)
            {
                case PlaylistClipSubType.RealEstateTransactionCount:
                    return new RealEstateTransactionsDatasourceData(clip, transactionsList);
                case PlaylistClipSubType.RealEstateTopAgents:
                    return new RealEstateTopAgentsDatasourceData(clip, transactionsList.Transactions);
                case PlaylistClipSubType.RealEstateTopOffices:

                    return new RealEstateTopOfficesDatasourceData(clip, transactionsList.Transactions);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Requests for the same office with the same day count and flags share one cached list.
        /// </summary>
        string GetCachingStoreKey(string officeId, TransactionsProviderRequest request)
        {
            return
                $"{nameof(LonewolfDataProvider)}_{officeId}_{request.NumberOfTransactionDays}_{request.GetYTDTotals}_{request.GetTopAgentYear}_{request.GetTopAgentMonth}";
        }

        async Task<TransactionsList> GetTransactionsAsync(RealEstateClip clip, TransactionsProviderRequest request)
        {
            TransactionsList transactions = new TransactionsList();

            //Figure out if there is a specific office id to fetch transactions from
            var officeIdFilter =
                clip.Filters.FirstOrDefault(f => f.ObjectType == ImmoFilterObjectType.TOP_AGENTS_TARGET_OFFICE);
            // If the filter's id matches no office, the code is null and every office of the clip
            // is fetched, just as with no filter.
            var selectedOfficeCode = officeIdFilter != null
                ? clip.Data.Offices.FirstOrDefault(o => o.Id.ToString() == officeIdFilter.FilterValue)?.Code
                : "";
            IEnumerable<string> officeCodes;
            if (!string.IsNullOrEmpty(selectedOfficeCode))
            {
                officeCodes = new List<string>() { selectedOfficeCode };
            }
            else
            {
                officeCodes = clip.Data.Offices.Select(o => o.Code);
            }

            // Offices are fetched one after another and their lists are merged into one result.
            foreach (string officeCode in officeCodes)
            {
                string key = GetCachingStoreKey(officeCode, request);
                DateTimeOffset lastModificationDate =
                    await cachingStore.GetLastModificationDateAsync(key) ?? DateTimeOffset.MinValue;
                TransactionsList officeTransactions;
                // A missing entry reads as MinValue, so it and any entry at least a day old are
                // refetched from the provider and rewritten to the disk cache. Younger entries are read
                // back from the disk cache instead.
                if (lastModificationDate.AddDays(1) <= DateTimeOffset.Now)
                {
                    var provider =
                        await transactionsProviderFactory.GetTransactionProviderForGroupAsync(
                            clip.Data.GroupId);
                    // With no provider for the group the office is skipped and nothing is cached,
                    // so the next call tries again.
                    if (provider != null)
                    {
                        officeTransactions = await provider.GetTransactionsForOfficeAsync(officeCode, request);
                        await cachingStore.PutAsync(key, officeTransactions, new CachingOptions(CachingDestination.Disk));
                        transactions.Merge(officeTransactions);
                    }
                }
                else
                {
                    officeTransactions = await cachingStore.GetObjectAsync<TransactionsList>(key, CachingDestination.Disk);
                    transactions.Merge(officeTransactions);
                }
            }


            return transactions;
        }

        public static IEnumerable<ConfigurationField> GetConfigurationFields()
        {
            List<ConfigurationField> configurationFields = new List<ConfigurationField>();


            return configurationFields;
        }

        public async Task<List<BaseRealEstateTransactionsDatasourceData>> GetDatasForClipAsync(RealEstateClip clip,
            IServiceProvider serviceProvider)
        {
            List<BaseRealEstateTransactionsDatasourceData> datas = new List<BaseRealEstateTransactionsDatasourceData>();

            // An unsupported clip subtype leaves a single null entry in the list.
            datas.Add(await GetDataForClipAsync(clip, serviceProvider));

            return datas;
        }
    }
}
