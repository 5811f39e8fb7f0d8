// Stand-in for the LoneWolf.API.Client transactions resource (namespace LoneWolf.API.Client.WOLFconnect.TransactionManagement.V1.Resources).
// GetTransactions reads the client's JSON file and applies the two $filter clauses the callers send:
// "CreatedTimestamp ge datetimeoffset'...'" and "...AgentCommissions/any(y:y/OfficeId eq '...')".
using System.Globalization;
using System.Text.Json;
using System.Text.RegularExpressions;
using LoneWolf.API.Client.Common;
using LoneWolf.API.Client.WOLFconnect.TransactionManagement.V1.Models;

namespace LoneWolf.API.Client.WOLFconnect.TransactionManagement.V1.Resources
{
    public class TransactionsResource
    {
        private static readonly Regex createdSince = new Regex(@"CreatedTimestamp ge datetimeoffset'([^']*)'");
        private static readonly Regex officeId = new Regex(@"OfficeId eq '((?:[^']|'')*)'");
        private readonly LoneWolfClient client;

        /// <summary>
        /// The token and firm id are not kept, so nothing in this stub authenticates the request or
        /// limits it to one firm.
        /// </summary>
        public TransactionsResource(LoneWolfClient client, string token, string firmId)
        {
            this.client = client;
        }

        public ApiResponse<ICollection<Transaction>> GetTransactions(string query)
        {
            var path = client.LocalFilePath;
            if (path == null || !File.Exists(path))
            {
                return new ApiResponse<ICollection<Transaction>> { ErrorContent = new ApiError { Message = "No transactions file at " + client.ApiUrl } };
            }

            IEnumerable<Transaction> transactions = JsonSerializer.Deserialize<List<Transaction>>(File.ReadAllText(path),
                new JsonSerializerOptions { PropertyNameCaseInsensitive = true }) ?? new List<Transaction>();
            var since = createdSince.Match(query ?? "");
            if (since.Success)
            {
                var date = DateTimeOffset.Parse(since.Groups[1].Value, CultureInfo.InvariantCulture);
                transactions = transactions.Where(t => t.CreatedTimestamp >= date);
            }
            var office = officeId.Match(query ?? "");
            if (office.Success)
            {
                var id = office.Groups[1].Value.Replace("''", "'");
                transactions = transactions.Where(t => t.Tiers != null && t.Tiers.Any(x => x.AgentCommissions != null && x.AgentCommissions.Any(y => y.OfficeId == id)));
            }
            // Any part of the query other than the two matched clauses has no effect on the list
            // returned here.
            return new ApiResponse<ICollection<Transaction>> { Success = true, Content = transactions.ToList() };
        }
    }
}
