/*
 * Reads a parking and its entries by id through the Get helper of the base class, with one
 * relative path per call and no query values.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Calvora.EvtaVel.Data.Parkings;

namespace Calvora.Api.Client
{
    public interface IParkingsClient
    {
        Task<Parking> GetParkingByIdAsync(long id, CancellationToken cancellationToken = default);
        /// <summary>
        /// Takes the parking id and lists all of its entries. A single entry is read by its own id
        /// under the parkingentries root.
        /// </summary>
        Task<List<ParkingEntry>> GetParkingEntriesByParkingIdAsync(long id, CancellationToken cancellationToken = default);
        Task<ParkingEntry> GetParkingEntryByIdAsync(long id, CancellationToken cancellationToken = default);
    }

    public class ParkingsClient : ApiClientBase, IParkingsClient
    {
        public ParkingsClient(string baseUrl, HttpClient httpClient) : base(baseUrl, httpClient) { }

        public Task<Parking> GetParkingByIdAsync(long id, CancellationToken cancellationToken = default) => Get<Parking>($"api/parkings/{id}", cancellationToken);
        public Task<List<ParkingEntry>> GetParkingEntriesByParkingIdAsync(long id, CancellationToken cancellationToken = default) => Get<List<ParkingEntry>>($"api/parkings/{id}/entries", cancellationToken);
        public Task<ParkingEntry> GetParkingEntryByIdAsync(long id, CancellationToken cancellationToken = default) => Get<ParkingEntry>($"api/parkingentries/{id}", cancellationToken);
    }
}
