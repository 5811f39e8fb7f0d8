/*
 * Implements IDelayer by awaiting Task.Delay, so cancelling the token ends the wait with a
 * TaskCanceledException; one overload takes a TimeSpan, the other milliseconds.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Calvora.Common.DataHandler;

public class DefaultDelayer : IDelayer
{
    public async Task DelayAsync(TimeSpan timeSpan, CancellationToken cancellationToken = default)
    {
        await Task.Delay(timeSpan, cancellationToken).ConfigureAwait(false);
    }

    public async Task DelayAsync(int millisecondsDelay, CancellationToken cancellationToken = default)
    {
        await Task.Delay(millisecondsDelay, cancellationToken).ConfigureAwait(false);
    }
}
