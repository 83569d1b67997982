/*
 * Exposes the static file queue through IHttpQueueService by forwarding each call unchanged, so
 * every instance works on the same shared queue folder.
 */
using System.Collections.Generic;

namespace KioskClientService.API.Services.HttpQueue
{
    class HttpQueueInterface : IHttpQueueService
    {
        public bool Enqueue(HttpQueueServiceRequest request)
        {
            return HttpQueueInternals.Enqueue(request);
        }

        public bool Finalize(HttpQueueServiceRequest request)
        {
            return HttpQueueInternals.Finalize(request);
        }

        public IEnumerable<HttpQueueServiceRequest> List()
        {
            return HttpQueueInternals.List();
        }
    }
}
