/*
 * Reads file metadata and file bytes, either singly or through versioned file groups. Metadata
 * calls return model types. Content calls ask the base class for a FileResponse, which holds the
 * stream and the HTTP response; the caller must dispose it to release both.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Calvora.EvtaVel.Files;

namespace Calvora.Api.Client
{
    public interface IFilesClient
    {
        Task<File> GetFileInfoAsync(long id, CancellationToken cancellationToken = default);
        Task<FileResponse> GetFileContentAsync(long id, CancellationToken cancellationToken = default);
        Task<FileGroup> GetFileGroupAsync(long id, long? version = null, CancellationToken cancellationToken = default);
        Task<FileResponse> GetFileGroupVersionContentAsync(long id, string versionName, long? referenceId = null, CancellationToken cancellationToken = default);
    }

    public class FilesClient : ApiClientBase, IFilesClient
    {
        public FilesClient(string baseUrl, HttpClient httpClient) : base(baseUrl, httpClient) { }

        public Task<File> GetFileInfoAsync(long id, CancellationToken cancellationToken = default) => Get<File>($"api/files/{id}", cancellationToken);
        public Task<FileResponse> GetFileContentAsync(long id, CancellationToken cancellationToken = default) => Get<FileResponse>($"api/files/{id}/content", cancellationToken);
        /// <summary>
        /// A null version is interpolated as empty, so id 5 gives api/filegroups/5?version=.
        /// </summary>
        public Task<FileGroup> GetFileGroupAsync(long id, long? version = null, CancellationToken cancellationToken = default) => Get<FileGroup>($"api/filegroups/{id}?version={version}", cancellationToken);
        /// <summary>
        /// versionName goes into the path as given, so it must form a valid path segment. A null
        /// referenceId is sent as referenceId= with no value.
        /// </summary>
        public Task<FileResponse> GetFileGroupVersionContentAsync(long id, string versionName, long? referenceId = null, CancellationToken cancellationToken = default) => Get<FileResponse>($"api/filegroups/{id}/versions/{versionName}/content?referenceId={referenceId}", cancellationToken);
    }
}
