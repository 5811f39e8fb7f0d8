using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Calvora.Common;
using Calvora.Common.Logging;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.Iclient.Common;

/// <summary>
/// Queue of elements whose content is downloaded in the background, keyed by TKey so an element
/// already waiting is not queued twice. One worker takes the elements in order and downloads each
/// in its own session; a failure is logged and the worker goes on with the next one.
/// </summary>
public abstract class BaseDownloadQueue<TKey, TElement>
{
    private readonly ISessionProvider sessionProvider;
    protected readonly ICalvoraLogger logger;

    private readonly Queue<TElement> queue = new Queue<TElement>();
    private readonly HashSet<TKey> queuedKeys = new HashSet<TKey>();
    private readonly ConcurrentDictionary<TKey, TElement> downloadingFiles = new ConcurrentDictionary<TKey, TElement>();
    private bool workerRunning;

    protected BaseDownloadQueue(ISessionProvider sessionProvider, ICalvoraLogger logger = null)
    {
        this.sessionProvider = sessionProvider;
        this.logger = logger;
    }

    /// <summary>
    /// Downloads the element's content within the given session.
    /// </summary>
    public abstract Task DownloadFile(TElement element, ISession scope, CancellationToken cancellationToken = default);

    protected abstract TKey GetIdentifier(TElement element);

    /// <summary>
    /// Queues the element and returns at once.
    /// </summary>
    public void DownloadFile(TElement element)
    {
        DownloadFiles(new[] { element });
    }

    /// <summary>
    /// Queues the elements and returns at once.
    /// </summary>
    public void DownloadFiles(IEnumerable<TElement> elements)
    {
        lock (queue)
        {
            foreach (var element in elements)
            {
                if (queuedKeys.Add(GetIdentifier(element)))
                {
                    queue.Enqueue(element);
                }
            }

            if (workerRunning || queue.Count == 0)
            {
                return;
            }
            workerRunning = true;
        }

        _ = Task.Run(ProcessQueueAsync);
    }

    /// <summary>
    /// Marks the element as being downloaded; the worker skips a queued element whose download is
    /// already under way elsewhere.
    /// </summary>
    protected void AddToDownloadingFiles(TElement element)
    {
        downloadingFiles[GetIdentifier(element)] = element;
    }

    protected void ReleaseDownloadingFile(TElement element)
    {
        downloadingFiles.TryRemove(GetIdentifier(element), out _);
    }

    private async Task ProcessQueueAsync()
    {
        while (true)
        {
            TElement element;
            TKey key;
            lock (queue)
            {
                if (queue.Count == 0)
                {
                    workerRunning = false;
                    return;
                }
                element = queue.Dequeue();
                key = GetIdentifier(element);
                queuedKeys.Remove(key);
            }

            if (downloadingFiles.ContainsKey(key))
            {
                continue;
            }

            try
            {
                using var session = sessionProvider.StartSession();
                await DownloadFile(element, session).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                logger?.Log(LogLevel.Error, e, "Failed to download {Identifier}", key);
            }
        }
    }
}
