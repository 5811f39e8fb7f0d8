/*
 * Holds a replaceable delegate that starts an executable with arguments and reports whether a
 * process was returned.
 */
using System;
using System.Diagnostics;

namespace Calvora.EvtaVel.Iclient.Core.Helper;

public static class ProcessHelper
{
    /// <summary>
    /// Puts back the default delegate after StartProcess has been reassigned.
    /// </summary>
    public static void Reset()
    {
        StartProcess = (exePath, arguments) => { using var process = Process.Start(exePath, arguments); return process != null; };
    }
    /// <summary>
    /// Disposing only releases the Process handle and does not stop the started program.
    /// </summary>
    public static Func<string, string, bool> StartProcess = (exePath, arguments) => { using var process = Process.Start(exePath, arguments); return process != null; };
}
