/*
 * Runs asynchronous analytics work one at a time per AnalyticsType, while work of different types
 * may overlap. Each type gets its own single-slot semaphore, created on first use and kept for the
 * life of the queue. Both Enqueue overloads share that dictionary, so a Task and a Task<T> of the
 * same type wait on each other.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.Analytics
{
    public class AnalyticsQueue : IAnalyticsQueue
    {
        private readonly ConcurrentDictionary<AnalyticsType, SemaphoreSlim> _semaphores = new ConcurrentDictionary<AnalyticsType, SemaphoreSlim>();

        public async Task<T> Enqueue<T>(AnalyticsType type, Func<Task<T>> taskGenerator)
        {
            var semaphore = _semaphores.GetOrAdd(type, _ => new SemaphoreSlim(1, 1));
            await semaphore.WaitAsync();
            try
            {
                return await taskGenerator();
            }
            finally
            {
                // Released in finally so a failing generator still frees the slot; its exception
                // then reaches the caller.
                semaphore.Release();
            }
        }

        public async Task Enqueue(AnalyticsType type, Func<Task> taskGenerator)
        {
            var semaphore = _semaphores.GetOrAdd(type, _ => new SemaphoreSlim(1, 1));
            // Waits until earlier work of the same type has finished, so the release
            // never raises the count above one.
            await semaphore.WaitAsync();
            try
            {
                await taskGenerator();
            }
            finally
            {
                semaphore.Release();
            }
        }
    }
}
