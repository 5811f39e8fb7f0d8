/*
 * Chooses where a download is saved by showing the platform save-file picker on the parent's UI
 * thread, while the caller blocks on a TaskCompletionSource. The picker suggests the download's
 * file name and offers a filter for its extension alongside All files. When the picker returns,
 * the chosen local path or a cancel is reported, and in off-screen mode the browser's focus is
 * cycled.
 */
using Avalonia;
using Avalonia.Platform.Storage;
using DotNetBrowser.AvaloniaUi.Extensions;
using DotNetBrowser.Downloads.Handlers;
using DotNetBrowser.Handlers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using BrowserTrace = DotNetBrowser.Logging.BrowserTrace;

namespace DotNetBrowser.AvaloniaUi.Dialogs;

internal class DefaultStartDownloadHandler
    : DialogHandlerBase,
        IHandler<StartDownloadParameters, StartDownloadResponse>
{
    /// <summary>
    /// This is passed to the picker as its suggested start location; when it is null, the picker
    /// picks its own location.
    /// </summary>
    public IStorageFolder? Directory { get; set; }

    public DefaultStartDownloadHandler(Visual parent) : base(parent)
    {
    }

    public StartDownloadResponse Handle(StartDownloadParameters startDownloadParameters)
    {
        var tcs = new TaskCompletionSource<StartDownloadResponse>();
        Parent.BeginInvoke(
            () =>
            {
                var storageProvider = GetStorageProvider();
                // When the parent has no top level and so no storage provider, the download is
                // cancelled at once.
                if (storageProvider is null)
                {
                    tcs.TrySetResult(StartDownloadResponse.Cancel());
                    return;
                }

                var suggestedFileName = startDownloadParameters.Download.Info.SuggestedFileName;
                // For "report.pdf" this gives ".pdf", so the first filter is titled ".pdf" with
                // the pattern "pdf"; a name without an extension gives an empty string.
                var extension = Path.GetExtension(suggestedFileName);

                IReadOnlyList<FilePickerFileType> fileFilters =
                    [
                        new FilePickerFileType(extension) {
                            Patterns = new[] { extension.Replace(".", "") }
                        }, FilePickerFileTypes.All
                    ];
                  
                var saveFileOptions = new FilePickerSaveOptions
                {
                    SuggestedFileName = suggestedFileName,
                    DefaultExtension = extension.Replace(".", ""),
                    FileTypeChoices = fileFilters,
                    SuggestedStartLocation = Directory
                };

                storageProvider.SaveFilePickerAsync(saveFileOptions)
                    .ContinueWith(t =>
                    {
                        // This is the local path of the picked file, or null when the picker was
                        // dismissed; a null or blank path cancels the download.
                        var folderPath = t.Result?.Path.LocalPath;
                        tcs.TrySetResult(!string.IsNullOrWhiteSpace(folderPath)
                            ? StartDownloadResponse.DownloadTo(folderPath)
                            : StartDownloadResponse.Cancel());

                        // The browser's focus is reset after the picker closes; this only has an
                        // effect in off-screen rendering.
                        UnfocusFocusBrowser(startDownloadParameters.Browser);
                    });
            });

        return tcs.Task.Result;
    }
}
