/*
 * Routes watch events to callbacks registered for an event Type and an optional SubType. Subscribe
 * adds an entry to the shared list and returns an Unsubscriber that holds the same list, so
 * disposing the Unsubscriber removes that entry. DispatchEvent starts the matching callbacks in
 * descending priority without awaiting them, while DispatchEventAsync awaits each one in turn.
 * Both methods log exceptions and return the number of matching callbacks.
 */
using Calvora.EvtaVel.Iwatch;

using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.Iwatch.Utils;

public class EventsDispatcher : IDisposable
{
    private readonly ILogger logger;

    public EventsDispatcher(ILogger logger)
    {
        this.logger = logger;
    }

    private List<CallbackWithTypes> _Callbacks = [];

    internal class CallbackWithTypes
    {
        public readonly Func<IWatchEvent, Task> Callback;
        public readonly string Type;
        public readonly string? SubType;
        public readonly int Priority;

        public CallbackWithTypes(Func<IWatchEvent, Task> callback, string type, string? subType = null, int priority = 0)
        {
            Callback = callback;
            Type = type;
            SubType = subType;
            Priority = priority;
        }
    }

    public IDisposable Subscribe(Func<IWatchEvent, Task> callback, string type, string? subType = null, int priority = 0)
    {
        // Subscribing again with the same callback, type and subtype reuses the existing entry, so
        // it keeps its first priority and is invoked once per event.
        var cbtype = _Callbacks.Where(o => o.Callback == callback && o.Type == type && o.SubType == subType).FirstOrDefault();
        if (cbtype == null)
        {
            cbtype = new(callback, type, subType, priority);
            _Callbacks.Add(cbtype);
        }
        return new Unsubscriber<IWatchEvent>(_Callbacks, cbtype);
    }

    public int DispatchEvent(IWatchEvent e)
    {
        var nb = 0;
        // ToArray snapshots the list, so a callback that unsubscribes during dispatch does not
        // alter what is being enumerated. A null SubType matches every subtype of its type.
        foreach (var c in _Callbacks.OrderByDescending(c => c.Priority).ToArray().Where(c => c.Type == e.Type && (c.SubType == e.SubType || c.SubType == null)))
        {
            try
            {
                // Counted before the call, so a callback that throws still counts.
                nb++;
                // The task is not awaited, so the count returns before the callbacks finish.
                _ = c.Callback(e);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, $"failed to run event {e.Type}.{e.SubType} because of exception");
            }
        }
        return nb;
    }

    public async Task<int> DispatchEventAsync(IWatchEvent e)
    {
        int count = 0;
        foreach (CallbackWithTypes c in _Callbacks.OrderByDescending(c => c.Priority).ToArray().Where(c => c.Type == e.Type && (c.SubType == e.SubType || c.SubType == null)))
        {
            try
            {
                count++;
                // Awaiting runs the callbacks one after another in priority order.
                await c.Callback(e).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, $"failed to run event {e.Type}.{e.SubType} because of exception");
            }
        }

        return count;
    }

    public void Dispose()
    {
    }

    internal class Unsubscriber<IWatchEvent> : IDisposable
    {
        private List<CallbackWithTypes> _Callbacks;
        private CallbackWithTypes _Callback;

        internal Unsubscriber(List<CallbackWithTypes> observers, CallbackWithTypes callback)
        {
            this._Callbacks = observers;
            this._Callback = callback;
        }

        public void Dispose()
        {
            // Disposing twice leaves the list unchanged.
            if (_Callbacks.Contains(_Callback))
            {
                _ = _Callbacks.Remove(_Callback);
            }
        }
    }

}
