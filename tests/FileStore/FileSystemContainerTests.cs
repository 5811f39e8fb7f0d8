/*
 * Tests FileSystemContainer, registered with a FileStoreManager, over a new temporary directory.
 * xUnit creates a new instance of the class for each test, so the constructor and Dispose wrap
 * each test in its own folder. The tests cover upload, read and versioning, gzip input, hashed
 * file names, listing, base URLs and rejecting paths outside the container.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Calvora.ServerFileStore;
using Calvora.ServerFileStore.FileSystem;
using Xunit;

namespace Program.Tests.FileStore
{
    public class FileSystemContainerTests : IDisposable
    {
        /// <summary>
        /// The GUID in "N" format makes the folder name unique for each test instance.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "filestore-" + Guid.NewGuid().ToString("N"));
        private readonly FileStoreManager _manager = new FileStoreManager();

        public FileSystemContainerTests()
        {
            Directory.CreateDirectory(_root);
            // Later looked up through the manager by the name "Data".
            _manager.AddContainer(new FileSystemContainer(FileStoreBaseContainersName.Data, _root, _manager));
        }

        public void Dispose()
        {
            // The recursive delete also removes the subfolders the tests write, such as "hashed".
            Directory.Delete(_root, true);
        }

        [Fact]
        public async Task UploadStream_WritesReadsAndVersionsFile()
        {
            var container = await _manager.GetContainerByName("Data");
            using (var input = new MemoryStream(Encoding.UTF8.GetBytes("hello")))
            {
                // The input stream is disposed once the upload returns.
                await container.UploadStreamAsync(input, "docs/note.txt");
            }

            // Fetched again through the manager, which shows the file can be found after the
            // upload.
            var file = await (await _manager.GetContainerByName("Data")).GetFileAsync("docs/note.txt");
            file.SetVersion("v2");
            // The version set above only counts after PersistAsync, and the test reads it back at
            // the end.
            await file.PersistAsync();

            using (var reader = new StreamReader(await file.GetStreamAsync()))
            {
                Assert.Equal("hello", await reader.ReadToEndAsync());
            }
            // "hello" is 5 bytes in UTF-8.
            Assert.Equal(5, file.FileSize);
            Assert.Equal("v2", await file.GetVersionAsync());
        }

        [Fact]
        public async Task UploadStream_GzipInput_IsStoredDecoded()
        {
            var compressed = new MemoryStream();
            // leaveOpen is true, so disposing the GZipStream writes the gzip footer but keeps the
            // MemoryStream usable. Position is then reset to 0 for reading.
            using (var gzip = new GZipStream(compressed, CompressionLevel.Fastest, true))
            {
                gzip.Write(Encoding.UTF8.GetBytes("packed text"));
            }
            compressed.Position = 0;

            var container = await _manager.GetContainerByName("Data");
            // The GZIP content encoding makes the container decompress while writing, so the file
            // on disk holds plain text.
            await container.UploadStreamAsync(compressed, "packed.txt", inputStreamContentEncoding: ContentEncodings.GZIP);

            Assert.Equal("packed text", File.ReadAllText(Path.Combine(_root, "packed.txt")));
        }

        [Fact]
        public async Task UploadStream_EncodedFileNames_StoresUnderHashAndFindsByPlainName()
        {
            // A second container over the same root with name encoding turned on. It is not added
            // to the manager.
            var container = new FileSystemContainer("Hashed", _root, _manager, fileNameEncode: true);
            await container.UploadStreamAsync(new MemoryStream(Encoding.UTF8.GetBytes("x")), "report.pdf");

            // Nothing is stored under the plain name, yet lookups by that name still work, because
            // the container maps it to the stored name.
            Assert.False(File.Exists(Path.Combine(_root, "report.pdf")));
            Assert.True(await container.FileExistsAsync("report.pdf"));
            Assert.Equal("report.pdf", (await container.GetFileAsync("report.pdf")).FileName);
        }

        [Fact]
        public async Task GetFiles_ListsHashedAndDotPrefixedStoredFiles()
        {
            // Written straight to disk, bypassing the container, to check that listing includes
            // files whose names start with a dot.
            File.WriteAllText(Path.Combine(_root, ".keep"), "k");
            var hashed = new FileSystemContainer("Hashed", Path.Combine(_root, "hashed"), _manager, fileNameEncode: true);
            await hashed.UploadStreamAsync(new MemoryStream(Encoding.UTF8.GetBytes("x")), "report.pdf");

            // The hashed container writes into the "hashed" subfolder, and the test expects the
            // root listing to show only .keep.
            var plain = await (await _manager.GetContainerByName("Data")).GetFilesAsync().ToListAsync();
            var encoded = await hashed.GetFilesAsync().ToListAsync();

            Assert.Equal(".keep", Assert.Single(plain).FileName);
            // The one hashed file is found by listing and reads back as "x".
            using (var reader = new StreamReader(await Assert.Single(encoded).GetStreamAsync()))
            {
                Assert.Equal("x", await reader.ReadToEndAsync());
            }
        }

        [Fact]
        public async Task GetBaseUrlForAllInstances_GivesEachInstanceUri()
        {
            // A separate manager, so this container's base URL is the only one registered under
            // "Screenshots".
            var manager = new FileStoreManager();
            manager.AddContainer(new FileSystemContainer("Screenshots", _root, manager, "http://127.0.0.1:8080/shots/"));

            var urls = await manager.GetBaseUrlForAllInstances("Screenshots");

            // The returned URLs are keyed by instance number, and instance 1 is the single
            // container.
            Assert.Equal("http://127.0.0.1:8080/shots/", urls[1]);
            Assert.Equal("http://127.0.0.1:8080/shots/", manager.GetBaseUrlForInstance("Screenshots", 1));
        }

        [Fact]
        public async Task UploadStream_PathOutsideContainer_Throws()
        {
            var container = await _manager.GetContainerByName("Data");
            // "../escape.txt" would resolve outside the root, so the upload must throw
            // InvalidOperationException.
            await Assert.ThrowsAsync<InvalidOperationException>(() => container.UploadStreamAsync(new MemoryStream(), "../escape.txt"));
        }
    }
}
