/*
 * Declares the storage abstractions: containers hold files and nested sub-containers, a manager
 * registers containers and finds them by name and optional instance id, and files expose a content
 * stream, a checksum and metadata. Deletion, renaming, date changes and versions are requested
 * through methods and setters, and PersistAsync sits beside them. In the file-system file shown,
 * those requests are only recorded and reach disk in PersistAsync. Instance ids are bytes on
 * containers and files, but the manager's lookups take them as int.
 */
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace Calvora.ServerFileStore;
#nullable enable

/// <summary>
/// A container is identified by its Name together with a byte InstanceId, so the manager can hold
/// several instances under one name.
/// </summary>
public interface IFileStoreContainer
{
    public Uri Uri { get; }
    public string Name { get; }
    public byte InstanceId { get; }
    Task<IFileStoreFile> GetFileAsync(string fileName, bool loadProperties = true);
    IAsyncEnumerable<IFileStoreFile> GetFilesAsync(bool recursively = false);
    Task<bool> FileExistsAsync(string fileName);
    Task<bool> SubContainerExistsAsync(string containerName);
    FileStoreContainerStatus Status { get; }
    string? CommonIdentifier { get; }
    Task UpdateContainerStatusAsync();

    Task<IFileStoreContainer?> GetSubContainerAsync(string name);
    Task<IEnumerable<IFileStoreContainer>> GetSubContainersAsync();
    Task<IFileStoreContainer> CreateSubContainerAsync(string name);

    /// <summary>
    /// The result is nullable, so callers must handle an upload that yields no file object.
    /// </summary>
    Task<IFileStoreFile?> UploadStreamAsync(Stream stream, string fileName, string? contentType = null, string? inputStreamContentEncoding = null, string? outputContentEncoding = null, IDictionary<string, string>? tags = null);

    IFileStoreManager FileStoreManager { get; }
    Uri GetUriForFile(string filename);

    Task<CopyState> CopyFileAsync(IFileStoreFile sourceFile, string fileName);

    void DeleteContainer();
    Task PersistAsync();
    Uri GetUriForHost(Uri uri);
}

public enum FileStoreContainerStatus
{
    /// <summary>
    /// Indicates if the Container is fully available to serve Reads and Writes
    /// </summary>
    Available,

    /// <summary>
    /// Indicates if the Container if fully unavailable to serve Reads and Writes, or completely down.
    /// </summary>
    Unavailable,

    /// <summary>
    /// Indicates if the Container is temporarily only capable of serving read commands
    /// </summary>
    ReadOnly
}

/// <summary>
/// In the file-system implementation, DeleteFile, the FileName setter, SetCreationDate,
/// SetModificationDate and SetVersion only record a pending change, and PersistAsync applies it.
/// </summary>
public interface IFileStoreFile
{
    Task<Stream> GetStreamAsync();
    Task<byte[]> GetChecksumAsync(HashAlgorithm hashAlgorithm);
    long FileSize { get; }
    string FileName { get; set; }
    string? ContentType { get; }
    string? ContentEncoding { get; }
    void DeleteFile();
    Task PersistAsync();
    bool Deleted { get; }
    /// <summary>
    /// Shares the byte type of IFileStoreContainer.InstanceId.
    /// </summary>
    byte StorageInstanceId { get; }
    IFileStoreContainer? Container { get; }
    DateTimeOffset? CreationDate { get; }
    DateTimeOffset? ModificationDate { get; }
    void SetCreationDate(DateTimeOffset dateTime);
    void SetModificationDate(DateTimeOffset dateTime);
    void SetVersion(string version);
    Task<string?> GetVersionAsync();
    Task LoadPropertiesAsync();
}

public interface ILeaseProvider
{
    public bool HasLease { get; }
}
/// <summary>
/// Async and Sync lookups come in pairs, and each returns null when nothing matches.
/// </summary>
public interface IFileStoreManager
{
    void AddContainer(IFileStoreContainer container);
    void RemoveContainer(IFileStoreContainer container);
    Task<IFileStoreContainer?> GetContainerByName(string name);

    Task<IFileStoreContainer?> GetContainerByName(string name, int instanceId);
    Task<IEnumerable<IFileStoreContainer>> GetContainerInstancesByName(string name);

    IEnumerable<IFileStoreContainer> GetContainers();
    IFileStoreContainer? GetContainerByNameSync(string name);
    IFileStoreContainer? GetContainerByNameSync(string name, int instanceId);
    bool TryGetContentType(string subpath, out string contentType);
    string GetBaseUrlForInstance(string containerName, int? instanceId = null);
    /// <summary>
    /// Keys are byte instance ids, matching IFileStoreContainer.InstanceId, and the whole result
    /// may be null.
    /// </summary>
    Task<Dictionary<byte, string>?> GetBaseUrlForAllInstances(string containerName);
}

public enum CopyStatus
{
    Invalid,
    Pending,
    Success,
    Aborted,
    Failed
}
