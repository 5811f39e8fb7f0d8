/*
 * Fetches one office's transactions from the Lonewolf API and converts them into a
 * TransactionsList. The database office code is split by regex to get the API office id, and the
 * office's firm code is read from the data context and split the same way to scope the API
 * resource. The request's LastTimeStamp and the office id form the query filter. Each returned
 * transaction is copied field by field with its tiers and agent commissions. Listing and sales
 * unit and volume totals build up on the result, and when the request asks for volumes, monthly
 * sales totals per agent are also collected.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using Calvora.DAL.RealEstate.Entities;
using Calvora.EvtaVel.BusinessLayer.RealEstate.Transactions;
using Calvora.EvtaVel.Data.RealEstate;
using Calvora.RealEstate.Members;
using Calvora.RealEstate.Transactions;
using Microsoft.EntityFrameworkCore;
using LoneWolf.API.Client.Common;
using LoneWolf.API.Client.WOLFconnect.TransactionManagement.V1.Resources;
using LwTransaction = LoneWolf.API.Client.WOLFconnect.TransactionManagement.V1.Models.Transaction;
using LWTransactionStatusEnum = LoneWolf.API.Client.WOLFconnect.TransactionManagement.V1.Models.TransactionStatusEnum;
namespace Calvora.EvtaVel.BusinessLayer.RealEstate.Extensions.Lonewolf
{
    [TransactionProvider(PROVIDER_NAME)]
    public class LonewolfTransactionsProvider : ITransactionsProvider
    {
        private LonewolfSettings settings;
        private readonly SyneRioDataContext context;
        public const string PROVIDER_NAME = "LonewolfAPI";

        /// <summary>
        /// The first two parts contain no underscore and the third takes the rest, so "a_b_c_d"
        /// yields the groups "a", "b" and "c_d".
        /// </summary>
        readonly Regex officeCodeRegex = new Regex(@"([^_]+)_([^_]+)_(.+)");
        /// <summary>
        /// Two parts, the second taking everything after the first underscore, so "f_12_3" yields
        /// "f" and "12_3".
        /// </summary>
        readonly Regex firmCodeRegex = new Regex(@"([^_]+)_(.+)");

        public LonewolfTransactionsProvider(LonewolfSettings settings, SyneRioDataContext context)
        {
            this.settings = settings;
            this.context = context;
        }

        /// <summary>
        /// Returns the third capture, the text after the second underscore. A successful match of
        /// this pattern always has four groups (the whole match plus three captures), so only a
        /// failed match throws.
        /// </summary>
        private string GetOriginalOfficeId(string dbOfficeCode)
        {
            var match = officeCodeRegex.Match(dbOfficeCode);
            if (match.Success && match.Groups.Count == 4)
            {
                return match.Groups[3].Value;
            }
            else
            {
                throw new InvalidOperationException("Failed to match office code");
            }
        }

        /// <summary>
        /// Null or unknown codes count as Open, so they never qualify for the approved-only (FirmWritten) agent
        /// totals.
        /// </summary>
        private TransactionStatusEnum TranslateTrxStatus(string? statusCode)
        {
            // The string switch is case-sensitive, so a lowercase "a" falls to the default and
            // counts as Open. "A" is the only code that becomes FirmWritten.
            switch (statusCode)
            {
                case "N":
                    return TransactionStatusEnum.Open;
                case "A":
                    return TransactionStatusEnum.FirmWritten;
                case "P":
                    return TransactionStatusEnum.Open;
                case "B":
                    return TransactionStatusEnum.FallenThroughBecauseOfCondition;
                case "C":
                    return TransactionStatusEnum.FallenThrough;
                default:
                    return TransactionStatusEnum.Open;

            }
        }

        /// <summary>
        /// Returns the second capture, the text after the first underscore. A failed match throws
        /// instead of returning the whole code.
        /// </summary>
        string GetOriginalFirmId(string firmCode)
        {
            var match = firmCodeRegex.Match(firmCode);
            if (match.Success && match.Groups.Count == 3)
            {
                return match.Groups[2].Value;
            }
            else
            {
                throw new InvalidOperationException("Failed to match firm code");
            }
        }

        /// <summary>
        /// Two things must hold before any API call is made. The office code must have the
        /// three-part form, and its office row must carry a non-empty firm code. Otherwise an
        /// InvalidOperationException is thrown.
        /// </summary>
        public async Task<TransactionsList> GetTransactionsForOfficeAsync(string officeCode,
            TransactionsProviderRequest request)
        {
            TransactionsList data = new TransactionsList();

            var lwOfficeCode = GetOriginalOfficeId(officeCode);
            //Grab firm code
            string? dbFirm = await context.Bureaux.Where(b => b.Code == officeCode).Select(b => b.FirmeCode)
                .FirstOrDefaultAsync();
            // The firm code scopes the API resource, so without it no request can be built.
            if (string.IsNullOrEmpty(dbFirm))
            {
                //We were unable to find the firm code, so we can't fetch the transactions
                throw new InvalidOperationException("Failed to retrieve firm code for office " + officeCode);
            }

            var lwFirmCode = GetOriginalFirmId(dbFirm);


            // A new client is built on each call from the injected settings. The firm id passed
            // here limits the resource to that firm's transactions.
            TransactionsResource transactionsResource = new TransactionsResource(
                new LoneWolfClient(settings.ApiUrl, settings.ApiConsumerKey, settings.ApiSecret), settings.ApiToken,
                lwFirmCode);

            //KEY is memberId, Value are totals from the members of the given transactions
            Dictionary<string, List<MemberTotalSales>>
                totalSalesPerAgent = new Dictionary<string, List<MemberTotalSales>>();
            // Keeps only transactions created at or after the timestamp that have at least one
            // tier with an agent commission tied to this office.
            string filter = "$filter=CreatedTimestamp ge datetimeoffset'{0}' and Tiers/any(x:x/AgentCommissions/any(y:y/OfficeId eq '{1}'))";
            // The round-trip "o" format writes an ISO 8601 timestamp with its offset in invariant
            // culture. Single quotes in the office id are doubled so they stay inside the quoted
            // filter literal, so a'b becomes a''b.
            var getARequest = transactionsResource.GetTransactions(
                string.Format(filter, request.LastTimeStamp
                        .ToString("o", CultureInfo
                            .InvariantCulture),
                    lwOfficeCode.Replace("'", "''")));
            ICollection<LwTransaction> transactionDatas;
            // A failed response throws, adding the error message when one is present. A partial
            // result is never returned.
            if (getARequest.Success)
            {
                transactionDatas = getARequest.Content;
            }
            else
            {
                throw new Exception("Could not retrieve transactions for office " + lwOfficeCode + ". " +
                                    (getARequest.ErrorContent != null ? getARequest.ErrorContent.Message : ""));
            }

            foreach (LwTransaction transaction in transactionDatas)
            {
                // Translated once per transaction, then reused below to decide whether its
                // commissions count toward the per-agent totals.
                TransactionStatusEnum transactionStatus = TranslateTrxStatus(transaction.StatusCode);

                Calvora.RealEstate.Transactions.Transaction dataTransaction =
                    new Calvora.RealEstate.Transactions.Transaction();
                // True when at least one condition has no ApprovedDate. A null or empty condition
                // list gives false.
                bool hasUnapprovedConditions = transaction.Conditions != null && transaction.Conditions.Count > 0 &&
                                               transaction.Conditions.Any(c => !c.ApprovedDate.HasValue);
                dataTransaction.TransactionStatus =
                    transactionStatus;

                dataTransaction.Id = transaction.Id;
                dataTransaction.MLSNumber = transaction.MLSNumber;
                dataTransaction.SellPrice = transaction.SellPrice;
                dataTransaction.OfferDate = transaction.OfferDate;
                dataTransaction.EntryDate = transaction.EntryDate;
                dataTransaction.CloseDate = transaction.CloseDate;
                dataTransaction.PropertyTypeId = transaction.PropertyTypeId;

                dataTransaction.StatusCode = transaction.StatusCode;
                // A missing classification leaves empty strings in Classification and
                // ClassificationCode, and a null EndCount.
                dataTransaction.Classification = transaction.Classification != null
                    ? transaction.Classification.Name
                    : "";
                dataTransaction.ClassificationCode = transaction.Classification != null
                    ? transaction.Classification.Code
                    : "";
                dataTransaction.ClassificationEndCount =
                    transaction.Classification?.EndCount; //Not sure if we need it practically

                dataTransaction.Number = transaction.Number;

                dataTransaction.CreatedTimestamp = transaction.CreatedTimestamp;
                dataTransaction.ModifiedTimestamp = transaction.ModifiedTimestamp;
                dataTransaction.TransactionChangedTimestamp = transaction.TransactionChangedTimestamp;

                dataTransaction.HasUnapprovedConditions = hasUnapprovedConditions;

                //Copy mlsaddress
                if (transaction.MLSAddress != null)
                {
                    dataTransaction.City = transaction.MLSAddress.City;
                    dataTransaction.Country = transaction.MLSAddress.Country;
                    dataTransaction.CountryCode = transaction.MLSAddress.CountryCode;
                    dataTransaction.PostalCode = transaction.MLSAddress.PostalCode;
                    dataTransaction.Province = transaction.MLSAddress.Province;
                    dataTransaction.ProvinceCode = transaction.MLSAddress.ProvinceCode;
                    dataTransaction.StreetName = transaction.MLSAddress.StreetName;
                    dataTransaction.StreetNumber = transaction.MLSAddress.StreetNumber;
                    dataTransaction.Unit = transaction.MLSAddress.Unit;
                }

                // Built fresh for each transaction, so tiers from different API transactions never
                // mix.
                dataTransaction.Tiers = new List<Calvora.RealEstate.Transactions.Tier>();
                //Loop tiers
                foreach (LoneWolf.API.Client.WOLFconnect.TransactionManagement.V1.Models.Tier transactionTier in transaction.Tiers)
                {
                    Calvora.RealEstate.Transactions.Tier dataTier = new Calvora.RealEstate.Transactions.Tier();

                    dataTier.BuyingCommission = transactionTier.BuyingCommission;
                    dataTier.ClassificationId = transactionTier.ClassificationId;
                    dataTier.CloseDate = transactionTier.CloseDate;
                    dataTier.Id = transactionTier.Id;
                    dataTier.Name = transactionTier.Name;
                    dataTier.SellingCommission = transactionTier.SellingCommission;
                    dataTier.SellPrice = transactionTier.SellPrice;
                    dataTier.StatusCode = transactionTier.StatusCode;
                    dataTier.TotalCommission = transactionTier.TotalCommission;

                    // Filled only from commissions that name an agent with an id. The selling and
                    // listing agents below are picked from this list.
                    dataTier.MemberCommissions = new List<MemberCommission>();

                    //Calcule YTD totals
                    bool hasListing = false;
                    // These flags reset for each tier. A tier therefore adds at most one listing
                    // unit and one sales unit, however many agents share that side. Volume is
                    // still added once per commission, scaled by its EndCount. For example, two
                    // "l" commissions of 0.5 each on a 400000 sale give ListingUnits +1 and
                    // ListingVolume +400000.
                    bool hasSale = false;
                    foreach (var agentCommission in transactionTier.AgentCommissions)
                    {
                        // Sides builds up across every commission of every tier in the
                        // transaction, and a null EndCount adds zero.
                        MemberCommission commmissionMemberData = new MemberCommission();
                        //The number of sides, since the agent commissions could involve several agents per tier :)
                        dataTransaction.Sides += agentCommission.EndCount ?? 0;

                        //YTD totals per agent are calculated a bit different from the yearlytotals per office
                        //If the tier is related to a listing OR A SALE, there are no multiple sides
                        //Only a sum of the EndCount commission percentages. Otherwise, the YTD totals
                        //could be very off.
                        if (agentCommission.EndCode.ToLower() == "l")
                        {
                            // The first listing commission in the tier counts the unit. Later
                            // listing commissions in the same tier only add volume.
                            if (!hasListing)
                            {
                                data.YTDTotals.ListingUnits++;
                                hasListing = true;
                            }

                            data.YTDTotals.ListingVolume += dataTransaction.SellPrice.Value * agentCommission.EndCount.Value;
                        }

                        // Mirrors the listing branch for sales: one unit per tier, volume per
                        // commission.
                        if (agentCommission.EndCode.ToLower() == "s")
                        {
                            if (!hasSale)
                            {
                                data.YTDTotals.SalesUnits++;
                                hasSale = true;
                            }

                            data.YTDTotals.SalesVolume += dataTransaction.SellPrice.Value * agentCommission.EndCount.Value;
                        }

                        // Commissions without an agent or agent id still count toward Sides and
                        // the YTD totals above. They are not recorded as member commissions and do
                        // not enter the per-agent totals.
                        var agent = agentCommission.Agent;
                        if (agent != null && !string.IsNullOrEmpty(agent.Id))
                        {
                            commmissionMemberData.Id = agentCommission.Id;
                            commmissionMemberData.Member = new Member()
                            {
                                FirstName = agent.FirstName,
                                LastName = agent.LastName,
                                Code = agent.Id
                            };
                            commmissionMemberData.AgentId = agent.Id;
                            commmissionMemberData.Commission = agentCommission.Commission;
                            commmissionMemberData.CommissionPercentage = agentCommission.CommissionPercentage;
                            commmissionMemberData.EndCode = agentCommission.EndCode;
                            commmissionMemberData.EndCount = agentCommission.EndCount;

                            dataTier.MemberCommissions.Add(commmissionMemberData);

                            // Per-agent totals count only when the request asks for volumes, the
                            // status is FirmWritten ("A"), and no condition is unapproved.
                            if (request.CalculateTransactionVolumes &&
                                transactionStatus == TransactionStatusEnum.FirmWritten && !hasUnapprovedConditions)
                            {
                                // A null CloseDate makes this lifted comparison false, so
                                // transactions that have not closed are skipped. Only closes on or
                                // after GetTotalsOnlySinceDate are counted.
                                if ((dataTransaction.CloseDate != null
                                        ? (DateTimeOffset?)(DateTimeOffset)dataTransaction.CloseDate.Value
                                        : null) >= request.GetTotalsOnlySinceDate)
                                {
                                    //Insert Member values in Dictionary
                                    var monthOfClose = dataTransaction.CloseDate.Value.Month;
                                    var yearOfClose = dataTransaction.CloseDate.Value.Year;

                                    // The agent's share is the sell price times its EndCount. For
                                    // example, 500000 × 0.5 gives 250000.
                                    var memberAgentSalesTotalValue = dataTransaction.SellPrice.Value *
                                                                     agentCommission.EndCount.Value;
                                    // Totals are kept per agent id and per calendar month and year
                                    // of close, so each agent has at most one entry per month.
                                    if (totalSalesPerAgent.ContainsKey(agent.Id))
                                    {
                                        //Make sure that an entry with the same month and year doesn't already exist
                                        var existingMonthlyTotalForAgent = totalSalesPerAgent[agent.Id]
                                            .FirstOrDefault(tot =>
                                                tot.Year == yearOfClose &&
                                                tot.Month ==
                                                monthOfClose);
                                        // The first close in a month for an agent that already has
                                        // other months opens a new entry.
                                        if (existingMonthlyTotalForAgent == null)
                                        {
                                            totalSalesPerAgent[agent.Id].Add(new MemberTotalSales()
                                            {
                                                Month = monthOfClose, Year = yearOfClose,
                                                PeriodTotal = memberAgentSalesTotalValue
                                            });
                                        }
                                        else
                                        {
                                            // A later close in the same month adds to the existing
                                            // entry. For example, 250000 then 300000 gives 550000.
                                            existingMonthlyTotalForAgent.PeriodTotal =
                                                existingMonthlyTotalForAgent.PeriodTotal + memberAgentSalesTotalValue;
                                        }
                                    }
                                    else
                                    {
                                        // The agent's first qualifying close creates the
                                        // dictionary entry with a single monthly total.
                                        totalSalesPerAgent.Add(agent.Id,
                                            new List<MemberTotalSales>()
                                            {
                                                new MemberTotalSales()
                                                {
                                                    Month = monthOfClose, Year = yearOfClose,
                                                    PeriodTotal = memberAgentSalesTotalValue
                                                }
                                            });
                                    }
                                }
                            }
                        }
                    }


                    //Look for a listing and sell side officer to add to the transaction
                    var sellingMemberCommission = dataTier.MemberCommissions
                        .Where(mc => mc.EndCode == "S" && mc.Member != null).OrderByDescending(mc => mc.EndCount)
                        .FirstOrDefault();
                    // Chooses the commission with EndCode exactly "S" and the highest EndCount.
                    // OrderByDescending is stable, so on a tie the earlier commission wins. Each
                    // tier that has a match overwrites the value, so the last such tier decides.
                    if (sellingMemberCommission != null)
                    {
                        dataTransaction.SellingAgent = sellingMemberCommission.Member;
                    }

                    var listingMemberCommission = dataTier.MemberCommissions
                        .Where(mc => mc.EndCode == "L" && mc.Member != null).OrderByDescending(mc => mc.EndCount)
                        .FirstOrDefault();
                    // Same rule for the listing side, using EndCode exactly "L".
                    if (listingMemberCommission != null)
                    {
                        dataTransaction.ListingAgent = listingMemberCommission.Member;
                    }

                    dataTransaction.Tiers.Add(dataTier);
                }

                //Add transaction to the set
                data.Transactions.Add(dataTransaction);
            }

            // Stores the raw monthly totals keyed by agent id. They are empty when
            // CalculateTransactionVolumes is false or no transaction qualified.
            data.TotalSalesByAgentRaw = totalSalesPerAgent;

            // Holds every transaction the API returned for the office, whatever its status, along
            // with the YTD totals gathered from all of them.
            return data;
        }
    }
}
