/*
 * Checks that the transactions provider chosen for a real-estate group reads its transactions from
 * a JSON source, keeps only those of the requested office, maps their status codes, and totals
 * sales and listings per agent. The test writes the source to a temporary file and seeds a SQLite
 * database for the group. It then wires the provider and its factory into a service container and
 * asks the factory for group 10's provider. Last, it requests one office's transactions and checks
 * statuses, agent names, year-to-date totals and per-agent sales.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Calvora.DAL.RealEstate.Entities;
using Calvora.EvtaVel.BusinessLayer.RealEstate.Extensions.Lonewolf;
using Calvora.EvtaVel.BusinessLayer.RealEstate.Transactions;
using Calvora.EvtaVel.Data.RealEstate;
using Calvora.RealEstate.Transactions;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Program.Tests.RealEstate
{
    public class LonewolfTransactionsProviderTests
    {
        [Fact]
        public async Task Group_provider_reads_the_office_transactions_and_totals_approved_sales_per_agent()
        {
            var dir = Directory.CreateTempSubdirectory("lonewolf-").FullName;
            var connectionString = "Data Source=" + Path.Combine(dir, "realestate.db");
            // The transactions were created a day ago, which is after GetTotalsOnlySinceDate (two
            // days ago) and after LastTimeStamp (a week ago), so both office transactions fall
            // inside the request's windows.
            var created = DateTimeOffset.Now.AddDays(-1).ToString("o");
            var closed = DateTime.Now.ToString("s");
            // One approved sale and one cancelled listing in office O1 of firm F1, and a sale of another office.
            var json = $$"""
            [
              { "Id": "T1", "Number": "1001", "StatusCode": "A", "SellPrice": 500000, "CloseDate": "{{closed}}", "CreatedTimestamp": "{{created}}",
                "Tiers": [ { "Id": "1", "AgentCommissions": [ { "Id": "c1", "OfficeId": "O1", "EndCode": "S", "EndCount": 1, "Agent": { "Id": "M1", "FirstName": "Anne", "LastName": "Tremblay" } } ] } ] },
              { "Id": "T2", "Number": "1002", "StatusCode": "C", "SellPrice": 300000, "CreatedTimestamp": "{{created}}",
                "Tiers": [ { "Id": "2", "AgentCommissions": [ { "Id": "c2", "OfficeId": "O1", "EndCode": "L", "EndCount": 1, "Agent": { "Id": "M1" } } ] } ] },
              { "Id": "T3", "Number": "1003", "StatusCode": "A", "SellPrice": 900000, "CreatedTimestamp": "{{created}}",
                "Tiers": [ { "Id": "3", "AgentCommissions": [ { "Id": "c3", "OfficeId": "O2", "EndCode": "S", "EndCount": 1, "Agent": { "Id": "M9" } } ] } ] }
            ]
            """;
            File.WriteAllText(Path.Combine(dir, "transactions.json"), json);
            try
            {
                await RealEstateServicesTests.SeedFirmGroupAsync(connectionString);
                var services = new ServiceCollection();
                // The API address points at the JSON file written above, so the provider's source
                // is the test data.
                services.AddSingleton(new LonewolfSettings { ApiUrl = Path.Combine(dir, "transactions.json") });
                services.AddScoped<SyneRioDataContext>(_ => new SyneRioDataContextSqlite(connectionString));
                services.AddScoped<LonewolfTransactionsProvider>();
                services.AddScoped<ITransactionsProviderFactory, TransactionsProviderFactory>();
                using var provider = services.BuildServiceProvider();
                using var scope = provider.CreateScope();

                // Group 10 is the group the seed is expected to create; the factory picks the
                // provider type for it, and that type is checked below.
                var transactionsProvider = await scope.ServiceProvider.GetRequiredService<ITransactionsProviderFactory>().GetTransactionProviderForGroupAsync(10);
                // The office code holds firm F1 and office O1, matching the OfficeId O1 of T1 and
                // T2, while T3, in office O2, is left out.
                var list = await transactionsProvider.GetTransactionsForOfficeAsync("B_F1_O1", new TransactionsProviderRequest
                {
                    LastTimeStamp = DateTimeOffset.Now.AddDays(-7),
                    GetTotalsOnlySinceDate = DateTimeOffset.Now.AddDays(-2),
                    CalculateTransactionVolumes = true
                });

                Assert.IsType<LonewolfTransactionsProvider>(transactionsProvider);
                // Status code A maps to FirmWritten and C maps to FallenThrough; T3 is absent
                // because its only commission belongs to office O2.
                Assert.Equal(new[] { ("1001", TransactionStatusEnum.FirmWritten), ("1002", TransactionStatusEnum.FallenThrough) },
                    list.Transactions.Select(t => (t.Number, t.TransactionStatus)).ToArray());
                Assert.Equal("Anne", list.Transactions.First().SellingAgent.FirstName);
                // The totals trace as follows: T1's sale end (EndCode S) gives 1 unit and 500000,
                // and T2's listing end (EndCode L) gives 1 unit and 300000; the cancelled T2 still
                // counts as a listing.
                Assert.Equal((1, 500000m, 1, 300000m), (list.YTDTotals.SalesUnits, list.YTDTotals.SalesVolume, list.YTDTotals.ListingUnits, list.YTDTotals.ListingVolume));
                Assert.Equal(500000m, list.TotalSalesByAgentRaw["M1"].Single().PeriodTotal);
            }
            finally
            {
                // Pooled SQLite connections keep the database file open; clearing them lets the
                // directory be deleted.
                SqliteConnection.ClearAllPools();
                Directory.Delete(dir, true);
            }
        }
    }
}
