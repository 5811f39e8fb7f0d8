/*
 * Builds the default context menu entries from a context-menu request. It adds copy entries for a
 * link, a media source and selected text, then a Paste entry when the clipboard holds text and the
 * focused frame allows pasting. The clipboard comes from the visual's top-level window; if there
 * is none, the copy entries still appear but do nothing. Entries are added in that fixed order,
 * and the list may be empty.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input.Platform;
using Avalonia.Threading;
using DotNetBrowser.AvaloniaUi.Extensions;
using DotNetBrowser.Browser.Handlers;
using DotNetBrowser.Frames;
using DotNetBrowser.Media;

namespace DotNetBrowser.AvaloniaUi.ContextMenu;

internal static class DefaultMenuBuilder
{
    public static async Task<IEnumerable<MenuItemViewModel>> BuildDefaultMenuItems(Visual visual,
        ShowContextMenuParameters parameters)
    {
        var clipboard = TopLevel.GetTopLevel(visual)?.Clipboard;

        var items = new List<MenuItemViewModel>();

        if (!string.IsNullOrEmpty(parameters.LinkUrl))
        {
            items.Add(new ActionMenuItemViewModel
            {
                Header = "Copy link address",
                Action = () => clipboard?.SetTextAsync(parameters.LinkUrl)
            });
        }

        string? message = null;
        // Media types other than these four leave message null, so no address entry is added.
        switch (parameters.MediaType)
        {
            case MediaType.Image:
                message = "Copy image address";
                break;
            case MediaType.Video:
                message = "Copy video address";
                break;
            case MediaType.Audio:
                message = "Copy audio address";
                break;
            case MediaType.File:
                message = "Copy file address";
                break;
        }

        if (message != null)
        {
            items.Add(new ActionMenuItemViewModel
            {
                Header = message,
                Action = () => clipboard?.SetTextAsync(parameters.SourceUrl)
            });
        }

        if (!string.IsNullOrEmpty(parameters.SelectedText))
        {
            items.Add(new ActionMenuItemViewModel
            {
                Header = "Copy",
                Action = () => clipboard?.SetTextAsync(parameters.SelectedText)
            });
        }

        var hasText = false;
        // The clipboard is queried only on the UI thread; elsewhere hasText stays false and Paste
        // is left out.
        if (Dispatcher.UIThread.CheckAccess() && clipboard != null)
        {
            hasText = await clipboard.ContainsTextAsync();
        }

        if (hasText)
        {
            // Paste appears only when the focused frame reports the command as enabled; a missing
            // browser or frame counts as disabled.
            var canPaste = parameters.Browser?.FocusedFrame?.IsCommandEnabled(EditorCommand.Paste()) ?? false;
            if (canPaste)
            {
                items.Add(new ActionMenuItemViewModel
                {
                    Header = "Paste",
                    Action = () => Task.Run(() => parameters.Browser?.FocusedFrame?.Execute(EditorCommand.Paste()))
                });
            }
        }

        return items;
    }
}
