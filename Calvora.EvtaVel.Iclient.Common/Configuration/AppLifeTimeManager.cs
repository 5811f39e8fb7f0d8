using System;
using System.Threading;

namespace Calvora.EvtaVel.Iclient.Common.Configuration;

/// <summary>
/// Ties the parts that want the application to end to the program that ends it.
/// </summary>
public static class AppLifeTimeManager
{
    /// <summary>
    /// The application loop runs until this is cancelled.
    /// </summary>
    public static CancellationTokenSource appCancellationToken = new CancellationTokenSource();

    /// <summary>
    /// Raised by ExitRequested; the program's handler disposes what runs and cancels
    /// appCancellationToken.
    /// </summary>
    public static event EventHandler OnExitRequested;

    public static void ExitRequested(object sender)
    {
        OnExitRequested?.Invoke(sender, EventArgs.Empty);
    }
}
