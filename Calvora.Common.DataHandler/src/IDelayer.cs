using System;
using System.Threading;
using System.Threading.Tasks;

namespace Calvora.Common.DataHandler
{
    /// <summary>
    ///     Object used to delay a process
    /// </summary>
    public interface IDelayer
    {
        /// <summary>
        ///     Delay the execution of a process
        /// </summary>
        /// <param name="timeSpan">Time to wait before continuing the execution</param>
        /// <param name="cancellationToken">Cancellation token used to cancel the wait</param>
        /// <returns>Task that can be awaited before continuing the process</returns>
        Task DelayAsync(TimeSpan timeSpan, CancellationToken cancellationToken = default);
    }
}
