/*
 * Keeps a file-name-to-DataSourceStatus dictionary in memory, mirrored as indented JSON in a file
 * of the "ExternalData" container. The constructor blocks until that file is loaded, writing an
 * empty one when it is missing or unreadable. Every public method takes SemaphoreCache, so only
 * one read or change runs at a time. A change rewrites the whole file through SaveTrackerFile,
 * which also holds SemaphoreFile. Files are written only when an entry is added, removed or gets a
 * different status.
 */
using Calvora.Common.Utils;
using Calvora.EvtaVel.Data;
using Calvora.ServerFileStore;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Scheduler.ExternalDataHandler;

public class ExternalDataAvailabilityTracker
{
    /// <summary>
    /// Despite the extension, the file holds JSON produced by JsonConvert.
    /// </summary>
    public const string AvailabilityTrackerFileName = "AvailabilityTracker.bin";
    /// <summary>
    /// Guards the Tracker dictionary; every public method holds it for its whole body, including
    /// any save.
    /// </summary>
    private SemaphoreSlim SemaphoreCache { get; set; }
    /// <summary>
    /// Serialises uploads of the tracker file; it is always taken after SemaphoreCache, never
    /// before it.
    /// </summary>
    private SemaphoreSlim SemaphoreFile { get; set; }
    private Calvora.ServerFileStore.IFileStoreManager _FileStoreManager;
    private IFileStoreContainer _Container;
    /// <summary>
    /// Looks the container up on first use and reuses the cached instance afterwards.
    /// </summary>
    private async Task<IFileStoreContainer> GetContainer()
    {
        if (_Container == null)
        {
            var containersList = await _FileStoreManager.GetContainerByName("ExternalData").ConfigureAwait(false);
            _Container = containersList;
        }
        return _Container;
    }

    private Dictionary<string, DataSourceStatus> Tracker { get; set; }
    public ExternalDataAvailabilityTracker(IFileStoreManager fileStoreManager, ILogger logger = null)
    {
        _FileStoreManager = fileStoreManager;
        SemaphoreCache = new SemaphoreSlim(1, 1);
        SemaphoreFile = new SemaphoreSlim(1, 1);
        // Waits for the load to finish, so Tracker is set before any caller can use the instance;
        // a failure surfaces from the constructor.
        Task.Run(async () => await GetOrCreateTracker().ConfigureAwait(false)).Wait();
    }

    private async Task GetOrCreateTracker()
    {
        await SemaphoreCache.WaitAsync().ConfigureAwait(false);
        try
        {
            var saveTrackerFile = false;
            var container = await GetContainer().ConfigureAwait(false);
            var file = await container.GetFileAsync(AvailabilityTrackerFileName, true).ConfigureAwait(false);
            if (file != null)
            {
                var stream = await file.GetStreamAsync().ConfigureAwait(false);
                if (stream != null)
                {
                    // A file whose content deserializes to null is treated like a missing file and
                    // overwritten.
                    var trackingContent = StreamUtils.DeserializeJsonFromStream<Dictionary<string, DataSourceStatus>>(stream);
                    if (trackingContent != null)
                    {
                        Tracker = trackingContent;
                    }
                    else
                    {
                        saveTrackerFile = true;
                    }
                }
                else
                {
                    saveTrackerFile = true;
                }
            }
            else
            {
                saveTrackerFile = true;
            }
            // In every fallback branch Tracker is still null, so SaveTrackerFile creates an empty
            // dictionary and uploads "{}".
            if (saveTrackerFile)
            {
                await SaveTrackerFile().ConfigureAwait(false);
            }
        }
        finally
        {
            SemaphoreCache.Release();
        }
    }

    /// <summary>
    /// Returns null for a null name, an unknown name, or when no tracker is loaded.
    /// </summary>
    public async Task<DataSourceStatus?> GetStatusForFile(string fileName)
    {
        await SemaphoreCache.WaitAsync().ConfigureAwait(false);
        DataSourceStatus? returnValue = null;
        try
        {
            if (Tracker != null)
            {
                if (fileName != null && Tracker.ContainsKey(fileName))
                {
                    returnValue = Tracker[fileName];
                }
            }
        }
        finally
        {
            SemaphoreCache.Release();
        }
        return returnValue;
    }

    /// <summary>
    /// Saving the same status twice uploads only once, because the second call finds the value
    /// unchanged.
    /// </summary>
    public async Task SaveStatusForFile(string fileName, DataSourceStatus status)
    {
        await SemaphoreCache.WaitAsync().ConfigureAwait(false);
        try
        {
            if (Tracker.ContainsKey(fileName))
            {
                if (Tracker[fileName] != status)
                {
                    Tracker[fileName] = status;
                    await SaveTrackerFile().ConfigureAwait(false);
                }
            }
            else
            {
                Tracker.Add(fileName, status);
                await SaveTrackerFile().ConfigureAwait(false);
            }
        }
        finally
        {
            SemaphoreCache.Release();
        }
    }

    /// <summary>
    /// Removing a name that is not tracked does nothing and writes no file.
    /// </summary>
    public async Task DeleteTrackerForFile(string fileName)
    {
        await SemaphoreCache.WaitAsync().ConfigureAwait(false);
        try
        {
            if (Tracker.ContainsKey(fileName))
            {
                Tracker.Remove(fileName);
                await SaveTrackerFile().ConfigureAwait(false);
            }
        }
        finally
        {
            SemaphoreCache.Release();
        }
    }

    /// <summary>
    /// Serialises the whole dictionary and replaces the stored file with it.
    /// </summary>
    private async Task SaveTrackerFile()
    {
        await SemaphoreFile.WaitAsync().ConfigureAwait(false);
        try
        {
            if (Tracker == null) Tracker = new Dictionary<string, DataSourceStatus>();
            var json = JsonConvert.SerializeObject(Tracker, Newtonsoft.Json.Formatting.Indented);
            var memoryStream = new MemoryStream();
            var writer = new StreamWriter(memoryStream);
            writer.Write(json);
            writer.Flush();
            // Rewinds the stream after writing, otherwise the upload would start reading at the
            // end and store nothing.
            memoryStream.Position = 0;
            using (memoryStream)
            {
                await (await GetContainer().ConfigureAwait(false)).UploadStreamAsync(memoryStream, AvailabilityTrackerFileName).ConfigureAwait(false);
            }
        }
        finally
        {
            SemaphoreFile.Release();
        }
    }
}
