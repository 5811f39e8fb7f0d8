using System.Threading.Tasks;
using Avalonia.Input.Platform;

namespace DotNetBrowser.AvaloniaUi.Extensions;

internal static class ClipboardTextExtensions
{
    /// <summary>
    /// True when the clipboard holds text, an empty string included.
    /// </summary>
    public static async Task<bool> ContainsTextAsync(this IClipboard clipboard)
    {
        return await clipboard.TryGetTextAsync() != null;
    }
}
