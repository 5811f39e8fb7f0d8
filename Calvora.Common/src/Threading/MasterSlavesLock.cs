/*
 * Reader/writer-style lock in which many slaves may hold it at once, optionally capped at
 * slavesMax, while a master waits for every slave registered at its entry to leave and keeps new
 * slaves out. masterSemaphore is a gate that a slave holds only while registering. Each slave
 * pushes its own acquired one-slot semaphore onto a shared stack, and the master waits on those.
 * Every Enter call must be paired with its matching Exit.
 */
using System.Collections.Concurrent;

namespace Calvora.Common.Threading;

public class MasterSlavesLock
{
    private SemaphoreSlim masterSemaphore;
    private SemaphoreSlim? slaveSemaphore;
    private ConcurrentStack<SemaphoreSlim> slaveSemaphores = new ConcurrentStack<SemaphoreSlim>();

    public MasterSlavesLock(int slavesMax = 0)
    {
        masterSemaphore = new SemaphoreSlim(1);
        if (slavesMax > 0)
        {
            // Zero or less leaves the slave count unbounded.
            slaveSemaphore = new SemaphoreSlim(slavesMax, slavesMax);
        }
    }

    public async Task EnterMasterLockAsync()
    {
        await masterSemaphore.WaitAsync().ConfigureAwait(false);
        foreach (var slaveSemaphore in slaveSemaphores.ToArray())
        {
            // Waiting and then releasing only observes that the slave has left; it keeps nothing a
            // later slave needs.
            await slaveSemaphore.WaitAsync().ConfigureAwait(false);
            slaveSemaphore.Release();
        }
    }

    public void EnterMasterLock()
    {
        masterSemaphore.Wait();
        foreach (var slaveSemaphore in slaveSemaphores.ToArray())
        {
            slaveSemaphore.Wait();
            slaveSemaphore.Release();
        }
    }

    public void EnterSlaveLock()
    {
        masterSemaphore.Wait();
        SemaphoreSlim semaphore = new SemaphoreSlim(1);
        semaphore.Wait();
        slaveSemaphores.Push(semaphore);
        if (slaveSemaphore != null)
        {
            slaveSemaphore.Wait();
        }

        // The gate is released only after registration, so a master waiting on it takes its
        // snapshot with this slave already on the stack.
        masterSemaphore.Release();
    }

    public async Task EnterSlaveLockAsync()
    {
        await masterSemaphore.WaitAsync().ConfigureAwait(false);
        SemaphoreSlim semaphore = new SemaphoreSlim(1);
        await semaphore.WaitAsync().ConfigureAwait(false);
        slaveSemaphores.Push(semaphore);
        if (slaveSemaphore != null)
        {
            await slaveSemaphore.WaitAsync().ConfigureAwait(false);
        }

        masterSemaphore.Release();
    }

    public void ExitMasterLock()
    {
        ExitLock(masterSemaphore);
    }

    public void ExitSlaveLock()
    {
        SemaphoreSlim semaphore;
        while (!slaveSemaphores.TryPop(out semaphore))
        {
            Thread.Sleep(100); // Wait some time, semaphore not found in list.
        }
        ExitLock(semaphore);
        if (slaveSemaphore != null)
        {
            slaveSemaphore.Release();
        }
    }

    private void ExitLock(SemaphoreSlim semaphore)
    {
        semaphore.Release();
    }
}
