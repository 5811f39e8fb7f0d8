using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Calvora.Common.Threading
{
    /// <summary>Basic synchronized List that can be read and write by multiple thread using asynchrone calls.</summary>
    public class SimpleConcurrentList<T> : IDisposable
    {
        /// <summary>
        /// Each member takes listLock for one operation only; nothing holds it across calls, so an
        /// index derived from CountAsync can be out of range by the time GetElementAsync runs.
        /// </summary>
        private List<T> list;
        private SemaphoreSlim listLock;

        /// <summary>Create a new SimpleConcurrentList.</summary>
        public SimpleConcurrentList()
        {
            list = new List<T>();
            // A semaphore rather than a lock statement so it can be awaited.
            listLock = new SemaphoreSlim(1, 1);
        }

        /// <summary>Add an element to the end of the list.</summary>
        /// <param name="elem">The new element to add.</param>
        public async Task AddAsync(T elem)
        {
            await listLock.WaitAsync().ConfigureAwait(false);
            try
            {
                list.Add(elem);
            }
            finally
            {
                listLock.Release();
            }
        }

        /// <summary>Try to remove one element from the list.</summary>
        /// <param name="elem">The element to remove.</param>
        /// <returns>True is the element is removed from the list.</returns>
        public async Task<bool> TryRemoveAsync(T elem)
        {
            await listLock.WaitAsync().ConfigureAwait(false);
            var result = false;
            try
            {
                // Null returns false; otherwise only the first entry equal to elem is removed.
                if (elem == null || !list.Contains(elem))
                {
                    return false;
                }
                list.Remove(elem);
                result = true;
            }
            finally
            {
                listLock.Release();
            }
            return result;
        }

        /// <summary>Find the index of one element in the list.</summary>
        /// <param name="elem">The element to find.</param>
        /// <returns>-1 if not found will return the index of the element.</returns>
        public async Task<int> IndexOfAsync(T elem)
        {
            var result = -1;
            // Null returns -1 without taking the lock.
            if (elem == null)
            {
                return result;
            }
            await listLock.WaitAsync().ConfigureAwait(false);
            try
            {
                result = list.IndexOf(elem);
            }
            finally
            {
                listLock.Release();
            }
            return result;
        }

        /// <summary>Try to retreive the element at the given index in the list.</summary>
        /// <param name="index">The index to retreive.</param>
        /// <returns>The element stored in the list at the index.</returns>
        public async Task<T> GetElementAsync(int index)
        {
            var result = default(T);
            var found = false;
            await listLock.WaitAsync().ConfigureAwait(false);
            try
            {
                if (index >= 0 && index < list.Count)
                {
                    found = true;
                    result = list[index];
                }
            }
            finally
            {
                listLock.Release();
            }
            // Thrown after the lock is released so a bad index cannot leave it held.
            if (!found)
            {
                throw new IndexOutOfRangeException($"No element in the SimpleConcurrentList at index {index}");
            }
            return result;
        }

        /// <summary>Return the number of element currently in the list.</summary>
        /// <returns>The number of element currently in the list.</returns>
        public async Task<int> CountAsync()
        {
            var result = 0;
            await listLock.WaitAsync().ConfigureAwait(false);
            try
            {
                result = list.Count;
            }
            finally
            {
                listLock.Release();
            }
            return result;
        }

        /// <summary>Cleans up the resources.</summary>
        public void Dispose()
        {
            // Only the semaphore is released; later calls throw ObjectDisposedException.
            listLock.Dispose();
        }
    }
}
