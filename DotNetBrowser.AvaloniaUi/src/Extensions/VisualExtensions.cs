using System;
using Avalonia;

namespace DotNetBrowser.AvaloniaUi.Extensions;

internal static class VisualExtensions
{
    /// <summary>
    /// Queues the action on the visual's UI thread and returns at once, from any thread.
    /// </summary>
    public static void BeginInvoke(this Visual visual, Action action)
    {
        visual.Dispatcher.Post(action);
    }
}
