/*
 * Limits how many distinct workers may hold a shared resource at once, and never lets two workers
 * with the same key hold it together. A single semaphore, globalLock, guards all state. Callers
 * that cannot enter are queued in arrival order and woken through a one-slot semaphore. On exit
 * the lock picks the earliest queued element whose key is not working and passes globalLock
 * straight to it, so every EnterLockAsync must be paired with ExitLockAsync for the same element.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.Threading;

namespace Calvora.Common.Threading
{
    /// <summary>A round robin lock rule to regulate access to a shared resource.</summary>
    public class RoundRobinLock : IDisposable
    {
        /// <summary>
        /// Compared with workersList.Count, so at most this many distinct keys work at once.
        /// </summary>
        private int workersListCapacity;
        private ConcurrentDictionary<object, object> workersList;
        /// <summary>
        /// Starts at 0 with a maximum of 1; each release wakes one waiter in HandleWaitingListAsync
        /// to check whether it was chosen.
        /// </summary>
        private SemaphoreSlim waitingList;
        private SimpleConcurrentList<object> queueList;
        private SemaphoreSlim globalLock;
        /// <summary>
        /// Name of a public property read by reflection to get an element's key; when null, the
        /// element itself is the key.
        /// </summary>
        private string keyProperty;
        /// <summary>
        /// Element chosen by ExitLockAsync to enter next; compared by reference, so only that exact
        /// instance may take the slot, and the waiter that takes it resets it to null.
        /// </summary>
        private object nextPossibleElement;

        /// <summary>Tell if the lock will print the debug informations in the console.</summary>
        public static bool Debug = false;

        /// <summary>A round robin lock rule to regulate access to a shared resource.</summary>
        /// <param name="workersListCapacity">The maximum number of different workers that can run at the same time.</param>
        /// <param name="keyProperty">The name of the property that contain the unique idientifier of a worker.</param>
        public RoundRobinLock(int workersListCapacity, string keyProperty = null)
        {
            if (workersListCapacity <= 0)
            {
                throw new ArgumentOutOfRangeException("The workersListCapacity in a RoundRobinLock needs to be greater than 0");
            }
            this.workersListCapacity = workersListCapacity;
            this.keyProperty = keyProperty;
            workersList = new ConcurrentDictionary<object, object>();
            waitingList = new SemaphoreSlim(0, 1);
            queueList = new SimpleConcurrentList<object>();
            globalLock = new SemaphoreSlim(1, 1);
            nextPossibleElement = null;
        }

        /// <summary>Ask to enter a lock to use the shared resource associated to the round robin.</summary>
        /// <param name="element">The worker element.</param>
        public virtual async Task EnterLockAsync(object element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("The element to enter the lock is null");
            }
            var key = GetElementKey(element);
            if (key == null)
            {
                throw new ArgumentNullException("The element to enter does not contain the key property (" + keyProperty +") or the value of this property is null");
            }
        
            await globalLock.WaitAsync().ConfigureAwait(false);
            if (Debug)
            {
                Console.WriteLine($"The element of type {element.GetType().FullName} with key {key} with hash {element.GetHashCode()} enter the RoundRobinLock.");
            }
            // Example with capacity 2: A enters, a second element with key A waits even though a
            // slot is free, then B enters; a third distinct key waits because the count reached 2.
            if (workersList.Count == workersListCapacity || workersList.ContainsKey(key))
            {
                if (Debug)
                {
                    Console.WriteLine($"The element of type {element.GetType().FullName} with key {key} is already in the workersList of the RoundRobinLock and enters the waitingList.");
                }
                // Returns only once chosen by ExitLockAsync, and at that point this caller holds
                // globalLock again, handed over by the exiting worker.
                await HandleWaitingListAsync(element).ConfigureAwait(false);
            }
            if (Debug)
            {
                Console.WriteLine($"The element of type {element.GetType().FullName} with key {key} enters the workersList of the RoundRobinLock.");
            }
            // TryAdd fails only if the key is already present; globalLock is released before
            // throwing so other callers are not blocked.
            var added = workersList.TryAdd(key, element);
            globalLock.Release();
            if (!added) 
            {
                throw new Exception("Not able to add worker in the list");
            }
        }

        /// <summary>Exit the <see cref="RoundRobinLock">.</summary>
        /// <param name="element">The element object that entered the lock.</param>
        public virtual async Task ExitLockAsync(object element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("The element to exit the lock is null");
            }
            await globalLock.WaitAsync().ConfigureAwait(false);
            var key = GetElementKey(element);
            if (Debug)
            {
                Console.WriteLine($"The element of type {element.GetType().FullName} with key {key} exit the RoundRobinLock.");
            }
            if (key == null || !workersList.TryRemove(key, out _))
            {
                if (Debug)
                {
                    Console.WriteLine($"The element of type {element.GetType().FullName} with key {key} was not in the RoundRobinLock but try to exit.");
                }
                globalLock.Release();
                return;
            }
            // Chosen after this worker's key is removed, so a waiter with the same key can now be
            // picked.
            nextPossibleElement = await GetNextPossibleElementAsync().ConfigureAwait(false);
            if (nextPossibleElement != null)
            {
                if (Debug)
                {
                    var nextPossibleElementKey = GetElementKey(nextPossibleElement);
                    Console.WriteLine($"The element of type {element.GetType().FullName} with key {key} exit the RoundRobinLock and the next element will be {nextPossibleElementKey}.");
                }
                // globalLock stays held here; the woken waiter inherits it and releases it in
                // EnterLockAsync after adding itself to workersList.
                waitingList.Release();
            }
            else
            {
                if (Debug)
                {
                    Console.WriteLine($"The element of type {element.GetType().FullName} with key {key} exit the RoundRobinLock and no element in the waiting list can enter right now.");
                }
                globalLock.Release();
            }
        }

        /// <summary>Release the <see cref="RoundRobinLock"> ressources.</summary>
        public void Dispose() {
            waitingList.Dispose();
            globalLock.Dispose();
            queueList.Dispose();
        }

        private async Task HandleWaitingListAsync(object element)
        {
            await queueList.AddAsync(element).ConfigureAwait(false);
            globalLock.Release();
            while(true) {
                // A waiter that wakes but is not the chosen element releases the signal again so
                // another waiter can check; if no element is chosen, it just waits again.
                await waitingList.WaitAsync().ConfigureAwait(false);
                if (nextPossibleElement != null) {
                    if (element == nextPossibleElement) {
                        nextPossibleElement = null;
                        await queueList.TryRemoveAsync(element).ConfigureAwait(false);
                        break;
                    }
                    else
                    {
                        waitingList.Release();
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for a missing property, a null property value or any reflection error;
        /// EnterLockAsync rejects such elements, ExitLockAsync ignores them and
        /// GetNextPossibleElementAsync skips them.
        /// </summary>
        private object GetElementKey(object element)
        {
            if (keyProperty == null)
            {
                return element;
            }
            try
            {
                return element?.GetType().GetProperty(keyProperty)?.GetValue(element);
            }
            catch (Exception) {
                if (Debug)
                {
                    Console.WriteLine($"The element of type {element.GetType().FullName} with keyProperty {keyProperty} with hash {element.GetHashCode()} encounter an error when retreiving the element key.");
                }
                return null;
            }
        }

        private async Task<object> GetNextPossibleElementAsync()
        {
            if (workersList.Count == workersListCapacity)
            {
                return null;
            }
            var queueLength = await queueList.CountAsync().ConfigureAwait(false);
            // The first queued element whose key is not working wins, so an element held back only
            // by its key does not block later elements with other keys.
            for(int i=0; i<queueLength; i++)
            {
                var elem = await queueList.GetElementAsync(i).ConfigureAwait(false);
                var key = GetElementKey(elem);
                if (key != null && !workersList.ContainsKey(key))
                {
                    return elem;
                }
            }
            return null;
        }
    }
}
