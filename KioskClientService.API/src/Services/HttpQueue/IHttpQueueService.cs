/*
 * Declares a queue of HTTP requests that can be enqueued, finalized and listed. Enqueue and
 * Finalize each return a bool.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace KioskClientService.API.Services.HttpQueue
{
    public interface IHttpQueueService
    {
        bool Enqueue(HttpQueueServiceRequest request);

        bool Finalize(HttpQueueServiceRequest request);

        IEnumerable<HttpQueueServiceRequest> List();
    }
}
