using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using KioskClientService.API.Services.Inventory;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace KioskClientService.API.App
{
    /// <summary>
    /// Update the UpdateMerchandizingStatus payload to contain a MessageId to support caching and replay
    /// </summary>
    public class UpdateMerchandizingStatusMiddleware
    {
        private readonly RequestDelegate _next;
        private readonly ILogger<UpdateMerchandizingStatusMiddleware> _logger;

        public UpdateMerchandizingStatusMiddleware(RequestDelegate next, ILogger<UpdateMerchandizingStatusMiddleware> logger)
        {
            _next = next ?? throw new ArgumentNullException(nameof(next));
            _logger = logger;
        }

        /// <summary>
        /// Any path containing "UpdateMerchandizingStatus", in any letter case, is rewritten. All
        /// other requests pass through untouched.
        /// </summary>
        public async Task Invoke(HttpContext context)
        {
            var request = context.Request;
            // This is a substring match, so any longer path that contains the name is also
            // rewritten.
            if (request.Path.Value.Contains("UpdateMerchandizingStatus", StringComparison.InvariantCultureIgnoreCase)) 
            {
                // Every branch below replaces this stream, because the reader below has already
                // consumed the original body and the next handler would otherwise read nothing.
                var originalStream = request.Body as Stream;

                // get the original body payload and create a list of updates
                var originalContent = new StreamReader(request.Body).ReadToEnd();

                // Only the first update in the list is checked and stamped. Later entries keep
                // whatever MessageId they arrived with.
                try
                {
                    var merchStatusUpdate = JsonConvert.DeserializeObject<List<MerchandStatusUpdate>>(originalContent);

                    // A null or empty list leaves the body byte-for-byte as it was sent.
                    if (merchStatusUpdate != null && merchStatusUpdate.Any())
                    {
                        // if no message id, create a new one and replace the payloads.
                        var update = merchStatusUpdate.First();
                        if (!update.MessageId.HasValue)
                        {
                            _logger.LogInformation("Updating UpdateMerchandizingStatus payload to contain a message id for replay");
                            // A fresh Guid is generated on each call, so the same payload sent
                            // twice without an id gets two different ids.
                            merchStatusUpdate.First().MessageId = Guid.NewGuid();
                            // The body is re-serialized here, so property formatting may differ
                            // from what the caller sent.
                            var updatedContent = new StringContent(merchStatusUpdate.ToJson(), Encoding.UTF8, "application/json");
                            originalStream = await updatedContent.ReadAsStreamAsync();
                        }
                        else // if the message already contains the message id back out to a memory stream and let the method process it.
                        {
                            originalStream = new MemoryStream(Encoding.UTF8.GetBytes(originalContent));
                        }
                    }
                    else
                    {
                        originalStream = new MemoryStream(Encoding.UTF8.GetBytes(originalContent));
                    }
                }
                catch (Exception e)
                {
                    // on any failure, back out to a memory stream and let the method process it.
                    _logger.LogCritical(e, "Exception adding message id to UpdateMerchandizingStatus payload!");
                    // Malformed JSON, or any other failure, still forwards the exact original
                    // text, so the request is never dropped here.
                    originalStream = new MemoryStream(Encoding.UTF8.GetBytes(originalContent));
                }

                request.Body = originalStream;
            }

            // Runs for every request, whether or not the body was rewritten.
            await _next.Invoke(context);
        }
    }
}
