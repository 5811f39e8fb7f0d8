using System;

namespace Calvora.Common.DataHandler
{
    /// <summary>
    ///     Event args passed to a OnExceptionEventHandler event
    /// </summary>
    public class OnExceptionEventArgs : EventArgs
    {
        /// <summary>
        ///     Default time to wait before retrying
        /// </summary>
        private static TimeSpan DefaultWaitBeforeRetry = TimeSpan.FromSeconds(5);

        /// <summary>
        ///     Event args passed to a OnExceptionEventHandler event
        /// </summary>
        /// <param name="exception">Exception raized</param>
        /// <param name="currentRetry">Current retry count</param>
        public OnExceptionEventArgs(Exception exception, int currentRetry = 0)
        {
            // Only the exception and retry count are fixed here. Handlers set ShouldThrow and
            // ShouldRetry, both false until set, and may change WaitBeforeRetry from its
            // five-second default.
            Exception = exception;
            // currentRetry defaults to 0, so a first attempt needs no count.
            CurrentRetry = currentRetry;
        }

        /// <summary>
        ///     Exception raized
        /// </summary>
        public Exception Exception { get; }

        /// <summary>
        ///     Should the raized exception be thrown
        /// </summary>
        public bool ShouldThrow { get; set; }

        /// <summary>
        ///     Should the process be retried
        /// </summary>
        public bool ShouldRetry { get; set; }

        /// <summary>
        ///     Wait before retrying
        /// </summary>
        public TimeSpan WaitBeforeRetry { get; set; } = DefaultWaitBeforeRetry;

        /// <summary>
        ///     Current retry count
        /// </summary>
        public int CurrentRetry { get; }
    }
}
