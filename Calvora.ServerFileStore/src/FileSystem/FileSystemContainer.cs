/*
 * Maps a file store container onto one local or mounted directory, storing each file under its
 * given relative name or, when FileNameEncode is set, under a name whose base is replaced by a
 * SHA-256 hex digest while folders and extension stay. Relative names are stripped of leading
 * separators and dots, or checked to resolve inside the directory, before disk access.
 * GetFileAsync and UploadStreamAsync move a file stored under the other naming scheme to the
 * current one. Sub-containers are child directories wrapped in new instances. Deletion is
 * deferred: DeleteContainer only sets a flag that PersistAsync acts on.
 */
using System;
using Calvora.Common.Utils;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Calvora.Common;

namespace Calvora.ServerFileStore.FileSystem
{
    /// <summary>
    /// Filesystem implementation (can also be used for mounted network block devices like SMB and NFS).
    /// </summary>
    public class FileSystemContainer : IFileStoreContainer
    {
        public string Name { get; }
        /// <summary>
        /// Fixed instance id is used for all file system file store managers.
        /// </summary>
        public byte InstanceId { get => 1; }

        public string DirectoryPath { get; }

        public IFileStoreManager FileStoreManager { get; }

        public System.Uri Uri { get; }

        public bool FileNameEncode { get; }
        /// <summary>
        /// Set by DeleteContainer; the directory is removed only when PersistAsync runs afterwards.
        /// </summary>
        public bool Deleted { get; private set; }

        /// <summary>
        /// Constant, so UpdateContainerStatusAsync has nothing to refresh.
        /// </summary>
        public FileStoreContainerStatus Status => FileStoreContainerStatus.Available;

        /// <summary>
        /// Keyed by scheme plus "://" plus authority (host and port), the same key GetUriForHost
        /// builds from a request URI.
        /// </summary>
        public Dictionary<string, Uri> UriPerHost { get; set; } = new Dictionary<string, Uri>();

        public string CommonIdentifier => DirectoryPath;

        /// <summary>
        /// A null or empty uri leaves Uri null, which makes GetUriForFile return null and
        /// GetUriForHost fall back to null for unmapped hosts.
        /// </summary>
        public FileSystemContainer(string name, string path, IFileStoreManager fileStoreManager, string uri = "", bool fileNameEncode = false)
        {
            Name = name;
            DirectoryPath = path;
            FileStoreManager = fileStoreManager;

            if (!string.IsNullOrEmpty(uri))
            {
                Uri = new Uri(uri);
            }
            FileNameEncode = fileNameEncode;
        }

        public async Task<IFileStoreFile> GetFileAsync(string fileName, bool loadProperties = true)
        {
            // Parent segments are refused in both separator styles before any stripping, so a name
            // cannot climb out of the directory this way.
            if (fileName.IndexOf("..\\") > -1 || fileName.IndexOf("../") > -1)
            {
                throw new InvalidOperationException("Usage of ..\\ and ../ is not allowed");
            }
            // Leading separators and dots are peeled one at a time, e.g. "/./a.txt" becomes
            // "./a.txt", then "/a.txt", then "a.txt"; a leading dot of a hidden name is lost too.
            while (fileName.IndexOf("\\") == 0 || fileName.IndexOf("/") == 0 || fileName.IndexOf(".") == 0)
            {
                fileName = fileName.Substring(1);
            }
            // With encoding off, a copy still stored under its hashed name is renamed to the plain
            // name first, so the lookup below finds it.
            if (!FileNameEncode)
            {
                if (await _FileExistsAsync(fileName, true).ConfigureAwait(false))
                {
                    File.Move(GetAbsolutePath(EncodeFileName(fileName)), GetAbsolutePath(fileName));
                }
            }
            IFileStoreFile file;
            if (await _FileExistsAsync(fileName, FileNameEncode).ConfigureAwait(false))
            {
                // The third argument is the stored hashed name, or null when the file is stored
                // under its plain name.
                file = new FileSystemFile(fileName, this, FileNameEncode ? EncodeFileName(fileName) : null);
            }
            else
            {
                return null;
            }
            if (loadProperties)
            {
                await file.LoadPropertiesAsync().ConfigureAwait(false);
            }
            return file;
        }

        public async IAsyncEnumerable<IFileStoreFile> GetFilesAsync(bool recursively = false)
        {
            await foreach (IFileStoreFile file in _GetFilesAsync(DirectoryPath, recursively).ConfigureAwait(false))
            {
                yield return file;
            }
        }

        private async IAsyncEnumerable<IFileStoreFile> _GetFilesAsync(string directoryPath, bool recursively = false)
        {
            // GetFiles returns paths that begin with directoryPath, which is why the Replace below
            // leaves a relative name.
            string[] paths = Directory.GetFiles(directoryPath, "*.*", recursively ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);

            IFileStoreFile file = null;
            foreach (string path in paths)
            {
                // The listed name is the stored one, already hashed when encoding is on, so the file
                // is built from it as is rather than looked up again by a plain name.
                file = new FileSystemFile(path.Replace(directoryPath, "").TrimStart('/').TrimStart('\\'), this);
                // Properties are always loaded here, unlike GetFileAsync where the caller can skip
                // them.
                await file.LoadPropertiesAsync().ConfigureAwait(false);


                yield return file;
            }
        }

        public async Task<IFileStoreFile> UploadStreamAsync(Stream stream, string filePath, string contentType = null, string inputStreamContentEncoding = null, string outputContentEncoding = null, IDictionary<string, string> tags = null)
        {
            if (filePath.Contains("..\\") || filePath.Contains("../"))
            {
                throw new InvalidOperationException("Usage of ..\\ and ../ is not allowed");
            }
            while (filePath.StartsWith("\\") || filePath.StartsWith("/") || filePath.StartsWith("."))
            {
                filePath = filePath.Substring(1);
            }

            // Only the base name without extension is validated; folder parts of filePath are not
            // passed to IsValidFileName.
            string filename = Path.GetFileNameWithoutExtension(filePath);
            if (!IoUtils.IsValidFileName(filename))
            {
                throw new InvalidOperationException("The filename contains invalid characters: " + filename);
            }

            string encodeFileName = filePath;
            DateTime creationDate = DateTimeOffset.Now.UtcDateTime;
            string plainFileToRemove = null;
            // When encoding is on and a plain-named copy exists, its creation time is kept and the
            // plain file is deleted after the new one is in place.
            if (FileNameEncode)
            {
                if (await _FileExistsAsync(filePath, false).ConfigureAwait(false))
                {
                    creationDate = File.GetCreationTimeUtc(GetAbsolutePath(filePath));
                    plainFileToRemove = GetAbsolutePath(filePath);
                }
                encodeFileName = EncodeFileName(filePath);
            }
            String path = GetAbsolutePath(encodeFileName);

            // An existing hashed file's creation time takes precedence, so overwriting keeps the
            // original creation date.
            if (await _FileExistsAsync(encodeFileName, false).ConfigureAwait(false))
            {
                creationDate = File.GetCreationTimeUtc(path);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));

            // The trailing separator stops a sibling directory sharing the prefix, such as
            // "store2" beside "store", from passing the check.
            string parentFiles = Path.GetFullPath(DirectoryPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (!Path.GetFullPath(path).StartsWith(parentFiles, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("File path is outside of the container directory: " + path);
            }

            // Content is written to a temporary file named from the target path and the current
            // tick count, so a failed write leaves any existing target untouched.
            string tempPath = $"{path}.{DateTime.UtcNow.Ticks}.temp";
            using (var fileStream = File.Open(tempPath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                await ContentEncodings.WriteToStreamAsync(stream, fileStream, inputStreamContentEncoding).ConfigureAwait(false);
            }
            File.SetCreationTimeUtc(tempPath, creationDate);

            // File.Move without overwrite fails when the target exists, so the old file is deleted
            // first.
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            File.Move(tempPath, path);
            if (plainFileToRemove != null)
            {
                File.Delete(plainFileToRemove);
            }

            // The returned file carries the plain relative name and the stored name, which is the
            // hash when encoding is on and the same name otherwise.
            return new FileSystemFile(filePath, this, encodeFileName);
        }

        /// <summary>
        /// Unlike GetFileAsync, leading characters are not stripped and only the current naming
        /// scheme is checked, so a file awaiting migration reports false.
        /// </summary>
        public Task<bool> FileExistsAsync(string fileName)
        {
            if (FileNameEncode)
            {
                fileName = EncodeFileName(fileName);
            }

            return Task.FromResult(File.Exists(GetPathInsideContainer(fileName)));
        }

        //If fileName is encoded
        private Task<bool> _FileExistsAsync(string fileName, bool encode)
        {
            // With encode true the caller passes a plain name and the hashed name is checked
            // instead.
            if (encode)
            {
                fileName = EncodeFileName(fileName);
            }

            return Task.FromResult(File.Exists(GetPathInsideContainer(fileName)));
        }

        /// <summary>
        /// Combines without any containment check; callers validate the name beforehand.
        /// </summary>
        public string GetAbsolutePath(string fileName)
        {
            return Path.Combine(DirectoryPath, fileName);
        }

        private string GetPathInsideContainer(string relativePath)
        {
            string combined = Path.Combine(DirectoryPath, relativePath);
            // Both sides are normalized and trimmed of trailing separators, e.g. base
            // "/data/store" with "sub/../x" gives "/data/store/x" and passes, while "../other"
            // gives "/data/other" and throws.
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(DirectoryPath) ? "." : DirectoryPath)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string fullPath = Path.GetFullPath(string.IsNullOrEmpty(combined) ? "." : combined)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            if (!fullPath.Equals(basePath, StringComparison.OrdinalIgnoreCase)
                && !fullPath.StartsWith(basePath + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("Path is outside of the container directory: " + relativePath);
            }
            // The combined, not the normalized, path is returned.
            return combined;
        }

        /// <summary>
        /// Returns the absolute path uri based on the container uri of the file
        /// </summary>
        /// <param name="filename">relative filename</param>
        public Uri GetUriForFile(string filename)
        {
            if (Uri != null)
            {
                // Standard relative URI resolution applies, so if Uri lacks a trailing slash its
                // last segment is replaced by filename.
                return new Uri(Uri, filename);
            }
            return null;
        }

        public Task<IFileStoreContainer> GetSubContainerAsync(string name)
        {
            string subContainerDirectoryPath = GetPathInsideContainer(name);
            if (!Directory.Exists(subContainerDirectoryPath))
            {
                return Task.FromResult<IFileStoreContainer>(null);
            }
            // The sub-container gets no Uri and encoding off, whatever this container uses.
            IFileStoreContainer container = new FileSystemContainer(name, subContainerDirectoryPath, FileStoreManager);
            return Task.FromResult(container);
        }

        public Task<IFileStoreContainer> CreateSubContainerAsync(string name)
        {
            string subContainerDirectoryPath = GetPathInsideContainer(name);
            Directory.CreateDirectory(subContainerDirectoryPath);
            IFileStoreContainer container = new FileSystemContainer(name, subContainerDirectoryPath, FileStoreManager);
            return Task.FromResult(container);
        }

        public Task<IEnumerable<IFileStoreContainer>> GetSubContainersAsync()
        {
            // Lists only immediate child directories; each name is the directory's last path
            // segment.
            return Task.FromResult(
                (IEnumerable<IFileStoreContainer>)Directory.GetDirectories(DirectoryPath).Select(
                    d => (IFileStoreContainer)new FileSystemContainer(System.IO.Path.GetFileName(d), d, FileStoreManager)).ToList()
            );
        }

        /// <summary>
        /// Example: "docs/report.pdf" becomes "docs/" plus 64 uppercase hex characters plus ".pdf".
        /// </summary>
        internal static string EncodeFileName(string filePath)
        {
            string fileName = Path.GetFileName(filePath);
            string extension = Path.GetExtension(filePath);
            StringBuilder stringBuilder = new StringBuilder();
            // The hashed input is the UTF-8 bytes of the file name up to the last occurrence of
            // its extension; each digest byte becomes two hex digits.
            foreach (byte b in SHA256.Create().ComputeHash(
                Encoding.UTF8.GetBytes(fileName.Substring(0, fileName.LastIndexOf(extension)))))
            {
                stringBuilder.Append(b.ToString("X2"));
            }
            fileName = stringBuilder.ToString() + extension;
            // For a name with no folder, GetDirectoryName gives an empty string and Combine
            // returns the hashed name alone.
            return Path.Combine(Path.GetDirectoryName(filePath), fileName);
        }

        /// <summary>
        /// Copies a file to this container by doing a stream copy operation.
        /// </summary>
        /// <param name="sourceFile">The file to copy.</param>
        /// <param name="fileName">Relative filename and path within this container. Sub containers are automatically created.</param>
        /// <returns>A state describing the completed state</returns>
        public async Task<CopyState> CopyFileAsync(IFileStoreFile sourceFile, string fileName)
        {

            // A filesystem source is copied directly by path, skipping content encoding and
            // creation-time handling.
            if (sourceFile is FileSystemFile fsf)
            {
                String path = GetPathInsideContainer(FileNameEncode ? EncodeFileName(fileName) : fileName);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // File.Copy without overwrite throws if the destination already exists.
                File.Copy(fsf.FilePath, path);
            }
            else
            {
                using (Stream stream = await sourceFile.GetStreamAsync().ConfigureAwait(false))
                {
                    // Other sources are streamed through UploadStreamAsync, which applies this
                    // container's naming and validation.
                    await UploadStreamAsync(stream, fileName, sourceFile.ContentType).ConfigureAwait(false);
                }
            }

            return new CompletedCopyState();
        }

        public Task<bool> SubContainerExistsAsync(string containerName)
        {
            return Task.FromResult(Directory.Exists(GetPathInsideContainer(containerName)));
        }

        public void DeleteContainer()
        {
            Deleted = true;
        }

        public Task PersistAsync()
        {
            if (Deleted)
            {
                // Recursive delete removes every file and sub-container beneath DirectoryPath.
                Directory.Delete(DirectoryPath, true);
            }
            return Task.CompletedTask;
        }

        public Uri GetUriForHost(Uri uri)
        {
            string host = uri.Scheme + "://" + uri.Authority;
            if (UriPerHost.TryGetValue(host, out Uri fileStoreUri))
            {
                return fileStoreUri;
            }
            // Hosts not in UriPerHost get the container's own Uri.
            return Uri;
        }

        public Task UpdateContainerStatusAsync()
        {
            return Task.CompletedTask;
        }
    }
}
