/*
 * Maps a stored file onto a file in its container's directory, possibly stored under an encoded
 * name, with its version kept in a sidecar file named "<encoded name>.version.txt". Renames,
 * deletion, both dates and the version are held in fields and applied on disk only by
 * PersistAsync, in this order: delete, rename, creation date, version, modification date. Size,
 * stream, checksum and on-disk dates always read through FilePath, which keeps the old encoded
 * name until a pending rename is persisted.
 */
namespace Calvora.ServerFileStore.FileSystem;

public class FileSystemFile : IFileStoreFile
{
    private FileSystemContainer _Container;
    /// <summary>
    /// The Original names describe the file as it is on disk. The New names hold a staged rename,
    /// and null means none is staged.
    /// </summary>
    private string OriginalFileName;
    private string OriginalEncodeFileName;

    private string NewFileName = null;
    private string NewEncodeFileName = null;

    private DateTimeOffset? NewCreationDate = null;

    private DateTimeOffset? NewModificationDate = null;

    private string newVersion = null;
    /// <summary>
    /// Kept apart from newVersion so that a staged null or empty version is still applied, as a
    /// removal of the sidecar.
    /// </summary>
    private bool hasNewVersion = false;

    public IFileStoreContainer Container { get { return this._Container; } }
    public bool Deleted { get; private set; }
    public byte StorageInstanceId { get { return 1; } }

    public FileSystemFile(string fileName, FileSystemContainer container, string encodeFileName = null)
    {
        this.OriginalFileName = fileName;
        // Without an encoded name, the on-disk name equals the logical name.
        this.OriginalEncodeFileName = encodeFileName ?? fileName;
        this._Container = container;
    }

    /// <summary>
    /// Reads the disk on every call, so a missing file makes FileInfo.Length throw.
    /// </summary>
    public long FileSize { get { return new FileInfo(this.FilePath).Length; } }

    public string FilePath => Path.Combine(this._Container.DirectoryPath, OriginalEncodeFileName);

    protected string FileVersionPath => Path.Combine(this._Container.DirectoryPath, OriginalEncodeFileName + ".version.txt");

    public string ContentType
    {
        get
        {
            // Uses FileName, so a pending rename already changes the reported type.
            if (this.Container.FileStoreManager.TryGetContentType(this.FileName, out var contentType))
            {
                return contentType;
            }
            return null;
        }
    }

    public string ContentEncoding
    {
        get
        {
            return null;
        }
    }

    public string FileName
    {
        get
        {
            if (!string.IsNullOrEmpty(NewFileName)) return NewFileName;
            return OriginalFileName;
        }
        set
        {
            if (string.IsNullOrEmpty(value)) throw new ArgumentException("FileName cannot be empty or null");
            NewFileName = value;
            // Encoding is decided when the name is set, and the encoded form is what PersistAsync
            // moves the file to.
            NewEncodeFileName = this._Container != null && this._Container.FileNameEncode ? FileSystemContainer.EncodeFileName(value) : value;
        }
    }

    public DateTimeOffset? CreationDate
    {
        get
        {
            if (this.NewCreationDate != null) return this.NewCreationDate;
            // A staged date wins over the disk value. The local DateTime from disk is converted to
            // a DateTimeOffset with the local offset.
            if (File.Exists(this.FilePath)) return File.GetCreationTime(this.FilePath);
            return null;
        }
    }

    public DateTimeOffset? ModificationDate
    {
        get
        {
            if (this.NewModificationDate != null) return this.NewModificationDate;
            if (File.Exists(this.FilePath)) return File.GetLastWriteTime(FilePath);
            return null;
        }
    }

    public void SetCreationDate(DateTimeOffset dateTime)
    {
        this.NewCreationDate = dateTime;
    }

    public void SetModificationDate(DateTimeOffset dateTime)
    {
        this.NewModificationDate = dateTime;
    }

    public void DeleteFile()
    {
        // Nothing is removed until PersistAsync.
        this.Deleted = true;
    }

    public async Task<byte[]> GetChecksumAsync(System.Security.Cryptography.HashAlgorithm hashAlgorithm)
    {
        using var stream = await this.GetStreamAsync().ConfigureAwait(false);
        return hashAlgorithm.ComputeHash(stream);
    }

    public Task<Stream> GetStreamAsync()
    {
        // The caller owns and must dispose the stream. FileShare.Read and FileShare.Delete let
        // other readers open the file, and let it be deleted, while the stream is open.
        return Task.FromResult<Stream>(new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete, 4096, true));
    }

    public Task PersistAsync()
    {
        // Deletion returns early, so any other staged changes are not applied.
        if (Deleted)
        {
            File.Delete(this.FilePath);
            if (File.Exists(this.FileVersionPath)) File.Delete(this.FileVersionPath);
            // Runs only when FileName has a directory part, such as "docs/a.txt": after the file
            // is deleted, its folder is removed if it holds no files.
            if (!string.IsNullOrEmpty(Path.GetDirectoryName(this.FileName))
                && !Directory.EnumerateFiles(Path.GetDirectoryName(this.FilePath)).Any())
            {
                Directory.Delete(Path.GetDirectoryName(this.FilePath));
            }
            return Task.CompletedTask;
        }
        else if (!string.IsNullOrEmpty(this.NewFileName))
        {
            // File.Move without overwrite throws if the target name already exists.
            File.Move(this.FilePath, this.GetNewFilePath());
            // Captured before the names change, because FileVersionPath is built from
            // OriginalEncodeFileName.
            var oldVersionPath = this.FileVersionPath;
            this.OriginalFileName = this.NewFileName;
            this.OriginalEncodeFileName = this.NewEncodeFileName;
            this.NewFileName = null;
            this.NewEncodeFileName = null;
            if (File.Exists(oldVersionPath)) File.Move(oldVersionPath, this.FileVersionPath, true);
        }

        if (this.NewCreationDate.HasValue)
        {
            // RecreateOrMoveFile does all its work synchronously and returns a completed task, so
            // discarding the task loses nothing.
            _ = this.RecreateOrMoveFile(this.FilePath, this.NewCreationDate.Value.UtcDateTime);
            this.NewCreationDate = null;
        }

        if (this.hasNewVersion)
        {
            // A null or empty version removes the sidecar. Any other value overwrites it as UTF-8.
            if (string.IsNullOrEmpty(this.newVersion))
            {
                if (File.Exists(this.FileVersionPath)) File.Delete(this.FileVersionPath);
            }
            else
            {
                File.WriteAllText(this.FileVersionPath, this.newVersion, System.Text.Encoding.UTF8);
            }
            this.hasNewVersion = false;
        }

        if (this.NewModificationDate.HasValue)
        {
            // The file is recreated with its current UTC creation time carried over. The
            // last-write time is then set afterward, so it is the final change to the file.
            _ = this.RecreateOrMoveFile(this.FilePath, File.GetCreationTimeUtc(FilePath));
            File.SetLastWriteTimeUtc(this.FilePath, this.NewModificationDate.Value.UtcDateTime);
            this.NewModificationDate = null;
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Copies the file to a GUID-named temp file with the same extension in the same folder, for
    /// example "report.pdf" to "&lt;guid&gt;.pdf". It then deletes the original, moves the copy
    /// back to FilePath and stamps the creation time on it.
    /// </summary>
    private Task RecreateOrMoveFile(string destinationPath, DateTime creationDate)
    {
        var originalFileInfo = new FileInfo(this.FilePath);

        var tempFilePath = this.GetTempUniqueFilePath(originalFileInfo.Extension);
        originalFileInfo.CopyTo(tempFilePath);
        originalFileInfo.Delete();
        originalFileInfo = new FileInfo(tempFilePath);

        originalFileInfo.MoveTo(this.FilePath);

        // After MoveTo, the FileInfo refers to FilePath, so the timestamp lands on the final file.
        originalFileInfo.CreationTimeUtc = creationDate;
        return Task.CompletedTask;
    }

    string GetTempUniqueFilePath(string extension)
    {
        return Path.Combine(this._Container.DirectoryPath, Guid.NewGuid().ToString() + extension);
    }

    string GetNewFilePath()
    {
        // Valid only while a rename is staged, because otherwise NewEncodeFileName is null.
        return Path.Combine(this._Container.DirectoryPath, this.NewEncodeFileName);
    }

    public Task LoadPropertiesAsync()
    {
        // Nothing to preload, since every property reads the disk on demand.
        return Task.CompletedTask;
    }

    public async Task<string> GetVersionAsync()
    {
        if (File.Exists(this.FileVersionPath))
        {
            // Reflects only the persisted sidecar and ignores a version staged with SetVersion. It
            // returns null when no sidecar exists.
            return await File.ReadAllTextAsync(this.FileVersionPath, System.Text.Encoding.UTF8).ConfigureAwait(false);
        }
        return null;
    }

    public void SetVersion(string version)
    {
        this.hasNewVersion = true;
        this.newVersion = version;
    }
}
