/*
 * Reads one data provider's configuration by id. The interface lets callers depend on the lookup
 * rather than on the class that builds the request.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Calvora.EvtaVel.Data;

namespace Calvora.Api.Client
{
    public interface IDataProvidersClient
    {
        Task<DataProviderConfiguration> GetDataProviderAsync(long id, CancellationToken cancellationToken = default);
    }

    public class DataProvidersClient : ApiClientBase, IDataProvidersClient
    {
        public DataProvidersClient(string baseUrl, HttpClient httpClient) : base(baseUrl, httpClient) { }

        /// <summary>
        /// The id is placed straight into the path, and no query string is sent.
        /// </summary>
        public Task<DataProviderConfiguration> GetDataProviderAsync(long id, CancellationToken cancellationToken = default) => Get<DataProviderConfiguration>($"api/dataproviders/{id}", cancellationToken);
    }
}
