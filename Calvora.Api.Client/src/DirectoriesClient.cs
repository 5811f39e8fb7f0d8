/*
 * Wraps four read-only directory routes behind an interface. Each call passes a relative path,
 * with the id placed in it, to the Get helper of the base class. The calls are independent, so
 * they need no set order: a caller can read a directory, then its entries, then any single entry
 * by that entry's own id.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Calvora.EvtaVel.Data.Directory;
using Calvora.EvtaVel.Data.Directory.Wayfinding;

namespace Calvora.Api.Client
{
    public interface IDirectoriesClient
    {
        Task<Directory> GetDirectoryAsync(long id, CancellationToken cancellationToken = default);
        Task<List<DirectoryEntry>> GetDirectoryEntriesAsync(long id, CancellationToken cancellationToken = default);
        Task<DirectoryEntry> GetDirectoryEntryAsync(long id, CancellationToken cancellationToken = default);
        Task<List<PathPoint>> GetDirectoryMapPointsAsync(long id, CancellationToken cancellationToken = default);
    }

    public class DirectoriesClient : ApiClientBase, IDirectoriesClient
    {
        public DirectoriesClient(string baseUrl, HttpClient httpClient) : base(baseUrl, httpClient) { }

        public Task<Directory> GetDirectoryAsync(long id, CancellationToken cancellationToken = default) => Get<Directory>($"api/directories/{id}", cancellationToken);
        /// <summary>
        /// Takes the directory id, not an entry id, and returns every entry under that directory in
        /// one list.
        /// </summary>
        public Task<List<DirectoryEntry>> GetDirectoryEntriesAsync(long id, CancellationToken cancellationToken = default) => Get<List<DirectoryEntry>>($"api/directories/{id}/entries", cancellationToken);
        /// <summary>
        /// Takes an entry's own id, and the route root is directoryentries rather than directories.
        /// </summary>
        public Task<DirectoryEntry> GetDirectoryEntryAsync(long id, CancellationToken cancellationToken = default) => Get<DirectoryEntry>($"api/directoryentries/{id}", cancellationToken);
        /// <summary>
        /// The id names a directory map, and the points come back as a list of PathPoint values.
        /// </summary>
        public Task<List<PathPoint>> GetDirectoryMapPointsAsync(long id, CancellationToken cancellationToken = default) => Get<List<PathPoint>>($"api/directorymaps/{id}/points", cancellationToken);
    }
}
