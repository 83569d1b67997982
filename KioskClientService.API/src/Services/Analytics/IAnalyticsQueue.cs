/*
 * Queues analytics work by type. The task is passed as a factory, so nothing starts until the
 * queue calls it.
 */
using System;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.Analytics
{
    public interface IAnalyticsQueue
    {
        Task<T> Enqueue<T>(AnalyticsType type, Func<Task<T>> taskGenerator);

        Task Enqueue(AnalyticsType type, Func<Task> taskGenerator);
    }
}
