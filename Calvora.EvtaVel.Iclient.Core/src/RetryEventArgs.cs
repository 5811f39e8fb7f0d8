/*
 * Carries the details of one retry to event handlers: the exception that caused it, the retry
 * count and a duration, all fixed at construction.
 */
using System;

namespace Calvora.EvtaVel.Iclient.Core
{
    public class RetryEventArgs : EventArgs
    {
        public RetryEventArgs(Exception exception, int retryCount, TimeSpan duration)
        {
            Exception = exception;
            RetryCount = retryCount;
            Duration = duration;
        }

        public Exception Exception { get; }

        public int RetryCount { get; }

        public TimeSpan Duration { get; }
    }
}
