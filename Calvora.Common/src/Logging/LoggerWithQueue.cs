using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
namespace Calvora.Common.Logging
{
    /// <summary> Logger adding the logs to a queue. </summary>
    public abstract class LoggerWithQueue : BaseLogger, IDisposable
    {

        /// <summary> The Microsoft logger for this logger. </summary>
        protected readonly ILogger logger;

        private readonly CancellationTokenSource CancellationSource = new CancellationTokenSource();
        private Task RunningTask;

        private readonly ConcurrentQueue<Log> _logs = new ConcurrentQueue<Log>();
        private readonly ConcurrentDictionary<string, DateTime> logFrequency = new ConcurrentDictionary<string, DateTime>();
        /// <summary>
        /// Static, so all instances of every derived logger share at most 10 batches in flight;
        /// each batch takes a slot here and returns it in _SendLogs.
        /// </summary>
        protected static int sendLimit = 10;
        /// <summary>
        /// Batch size cap, e.g. 4500 queued logs go out as 2000, 2000 and 500, the first two
        /// without a one-second wait between them.
        /// </summary>
        protected const int LIMIT_PER_CALL = 2000;
        /// <summary>Tells if the logger must actively send the logs. Logs are still added to the queue but not send.</summary>
        protected bool isPaused;

        /// <summary> Handle the sending of the logs. </summary>
        /// <param name="logs"> The list of logs to send. </param>
        /// <returns> Nothing </returns>
        protected abstract Task SendLogs(IEnumerable<Log> logs);


        /// <summary> Create a logger saving the logs to a queue to be sent with a delay. </summary>
        /// <param name="logger"> The logger to use for this application. </param>
        public LoggerWithQueue(ILogger logger)
        {
            this.logger = logger;
            // The sending loop starts with the object and runs until Dispose cancels it.
            RunningTask = Task.Run(async () =>
            {
                var tasks = new List<Task>();
                while (!CancellationSource.IsCancellationRequested)
                {
                    var shouldWait = true;
                    // While paused or while all slots are taken, logs keep piling up in _logs and
                    // the loop only sleeps.
                    if (!isPaused && TryTakeSlot())
                    {
                        var logs = new List<Log>();
                        {
                            var remainingInBatch = LIMIT_PER_CALL;
                            while (remainingInBatch > 0 && _logs.TryDequeue(out var log))
                            {
                                remainingInBatch--;
                                logs.Add(log);
                            }

                            if (logs.Count > 0)
                            {
                                // Wait only when the queue is drained; otherwise the next batch is
                                // taken at once.
                                shouldWait = !_logs.TryPeek(out _);
                                // Sent on its own task so a slow SendLogs does not hold up
                                // batching.
                                tasks.Add(Task.Run(async () =>
                                {
                                    await _SendLogs(logs).ConfigureAwait(false);
                                }));
                            }
                            else
                            {
                                Interlocked.Increment(ref sendLimit);
                            }
                        }
                    }
                    if (shouldWait)
                    {
                        await Task.Delay(1000).ConfigureAwait(false);
                    }
                    tasks.RemoveAll(t => t.IsCompleted);
                }
                // On cancellation only batches already dequeued are awaited; logs still in _logs
                // are not sent.
                await Task.WhenAll(tasks).ConfigureAwait(false);
            });
        }


        ///<summary>Stop logs from being sent.</summary>
        public void Pause()
        {
            Log(LogLevel.Information, "Pausing logs");
            isPaused = true;
        }

        /// <summary>Resume logs sending</summary>
        public void Resume()
        {
            Log(LogLevel.Information, "Resuming logs");
            isPaused = false;
        }


        /// <inheritdoc/>
        public override void Log(LogLevel logLevel, Exception exception, string message, params object[] parameters)
        {
            logger.Log(logLevel, exception, message, parameters);
        }

        /// <inheritdoc/>
        protected override void _LogCode(ApplicationSession session, LogCode logCode, Type subjectType, long subjectId, string subjectDetail, Exception exception, IDictionary<string, string> detailsDictionnary)
        {
            // The exception keys are written into the dictionary received, which for the
            // IDictionary overloads is the caller's own.
            if (exception != null)
            {
                AddExceptionToDetails(detailsDictionnary, exception);
            }
            var log = new Log()
            {
                ApplicationSession = session,
                LogCode = logCode,
                SubjectEntityType = subjectType == null ? null : new EntityType() { ClassName = subjectType.FullName },
                SubjectEntityId = subjectId,
                SubjectDetail = subjectDetail,
                DetailsDictionnary = detailsDictionnary,
                SourceDate = DateTimeOffset.Now,
                EntityState = EntityState.Added
            };
            var logLevel = log.GetLogLevel();
            var priority = log.GetPriority();
            var uniqueKey = log.GetUniqueKey();
            // Only forced codes or levels at MinLevelToSend or above are queued; every code still
            // reaches the ILogger below.
            if (logLevel.ForceSend || logLevel.LogLevel >= Calvora.Common.Logging.Log.MinLevelToSend)
            {
                // Throttles per unique key: a Frequency of zero or less never throttles, the first
                // log of a key always passes, and later ones need Frequency to have elapsed. With
                // one minute, logs at 0 s, 30 s and 65 s queue the first and third.
                if (priority.Frequency.Ticks <= 0 || logFrequency.TryAdd(uniqueKey, DateTime.Now) || (logFrequency.TryGetValue(uniqueKey, out var lastLog) && DateTime.Now.Ticks - lastLog.Ticks >= priority.Frequency.Ticks))
                {
                    if (priority.Frequency.Ticks > 0)
                    {
                        // Timestamps are kept only for throttled codes, so unthrottled keys never
                        // grow the dictionary.
                        logFrequency[uniqueKey] = DateTime.Now;
                    }
                    LogCode(log);
                }
            }
            Log(logLevel.LogLevel, exception, Calvora.Common.Logging.Log.CreateMessageFromRessource(log));
        }

        /// <summary> Send the log to the place it needs. </summary>
        /// <param name="log">The complete log containing the log code, start date, details, the session...</param>
        protected void LogCode(Log log) => _logs.Enqueue(log);

        private static bool TryTakeSlot()
        {
            int current;
            while ((current = Volatile.Read(ref sendLimit)) > 0)
            {
                if (Interlocked.CompareExchange(ref sendLimit, current - 1, current) == current)
                {
                    return true;
                }
            }
            return false;
        }

        private async Task _SendLogs(IEnumerable<Log> logs)
        {
            try
            {
                await SendLogs(logs).ConfigureAwait(false);
            }
            catch (Exception)
            {
                // A failed batch goes back to the end of the queue, behind logs queued meanwhile,
                // and is retried on a later pass; no retry count is kept.
                foreach (var log in logs)
                {
                    LogCode(log);
                }
            }
            finally
            {
                // The slot is returned whether sending worked or not.
                Interlocked.Increment(ref sendLimit);
            }
        }


        // IDisposable
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // The loop stops at its next check, up to one second later; Dispose does not
                    // wait for it or for sends in flight.
                    CancellationSource.Cancel();
                    RunningTask = null;
                }

                disposedValue = true;
            }
        }

        private bool disposedValue;

        /// <summary>Supprime les ressources</summary>
        void IDisposable.Dispose()
        {
            // Ne modifiez pas ce code. Ajoutez le code de nettoyage dans la méthode 'Dispose(bool disposing)'
            Dispose(disposing: true);
        }
    }
}
