/*
 * Maps five named storage containers onto folders from the paths configuration and picks content
 * types for served files. Data, Fonts and ExternalData use the content folder, and fonts and
 * external are subfolders inside the Data root. Database and Caching use the data folder, with
 * cache below it.
 */
namespace Calvora.EvtaVel.Iclient.Core
{
    internal class IclientFileStoreManager : Calvora.ServerFileStore.FileStoreManager
    {
        public IclientFileStoreManager(Calvora.EvtaVel.Iclient.Common.Configuration.PathsConfiguration pathsConfiguration)
        {
            base.AddContainer(container: new Calvora.ServerFileStore.FileSystem.FileSystemContainer(name: Calvora.ServerFileStore.FileStoreBaseContainersName.Data, path: pathsConfiguration.Content, fileStoreManager: this));
            base.AddContainer(container: new Calvora.ServerFileStore.FileSystem.FileSystemContainer(name: Calvora.ServerFileStore.FileStoreBaseContainersName.Fonts, path: global::System.IO.Path.Combine(path1: pathsConfiguration.Content, path2: "fonts"), fileStoreManager: this));
            base.AddContainer(container: new Calvora.ServerFileStore.FileSystem.FileSystemContainer(name: "ExternalData", path: global::System.IO.Path.Combine(path1: pathsConfiguration.Content, path2: "external"), fileStoreManager: this));
            base.AddContainer(container: new Calvora.ServerFileStore.FileSystem.FileSystemContainer(name: "Database", path: pathsConfiguration.Data, fileStoreManager: this));
            base.AddContainer(container: new Calvora.ServerFileStore.FileSystem.FileSystemContainer(name: "Caching", path: global::System.IO.Path.Combine(path1: pathsConfiguration.Data, path2: "cache"), fileStoreManager: this));
        }

        /// <summary>
        /// The instance id is ignored, so every instance gets the same container for a given name.
        /// </summary>
        public override global::System.Threading.Tasks.Task<Calvora.ServerFileStore.IFileStoreContainer> GetContainerByName(string name, int instanceId)
        {
            return base.GetContainerByName(name);
        }

        public override bool TryGetContentType(string subpath, out string contentType)
        {
            // The type is looked up from the lowercased extension, so "Logo.PNG" and "logo.png"
            // both go through ".png". The method returns true for any extension.
            contentType = MimeTypes.MimeTypeMap.GetMimeType(global::System.IO.Path.GetExtension(path: subpath).ToLower());
            return true;
        }
    }
}
