using System;

namespace Calvora.Common.DataHandler
{
    /// <summary>
    ///     Event args for the OnProgressEventHandler
    /// </summary>
    public class OnProgressEventArgs : EventArgs
    {
    }
}
