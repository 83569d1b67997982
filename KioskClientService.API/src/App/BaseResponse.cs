/*
 * Common envelope for API responses: a success flag, the serving machine's name, an error list,
 * the HTTP status code and the response time, all serialized as the body. A response turns itself
 * into an MVC ObjectResult. Its logged form comes from Scrub, which defaults to indented JSON of
 * the whole object. After a request is handled, CheckAndReplay uses the status code to decide
 * whether the queue service should replay the original request or finalize it.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using KioskClientService.API.Services.HttpQueue;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace KioskClientService.API.App
{
    public abstract class BaseResponse : IMessageScrub
    {
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool Success { get; set; }

        [JsonProperty(Required = Required.DisallowNull)]
        public string HostName => Environment.MachineName;
        /// <summary>
        /// Starts as an empty list, so errors can be added without a null check.
        /// </summary>
        public List<Error> Errors { get; set; } = new List<Error>();

        protected BaseResponse(int statusCode)
        {
            StatusCode = statusCode;
        }

        /// <summary>
        /// http status code
        /// </summary>
        public int StatusCode { get; set; }

        /// <summary>
        /// time (in milliseconds) that it took to get this response
        /// </summary>
        public int? ResponseTime { get; set; }

        public ObjectResult ToObjectResult()
        {
            var objectResult = new ObjectResult(this)
            {
                StatusCode = StatusCode
            };

            return objectResult;
        }

        /// <summary>
        /// Sets only the result's status; the StatusCode property keeps its value, so the HTTP
        /// status and the one in the body can differ.
        /// </summary>
        public ObjectResult ToObjectResult(int statusCode)
        {
            var objectResult = new ObjectResult(this)
            {
                StatusCode = statusCode
            };

            return objectResult;
        }

        public virtual object Scrub()
        {
            return this.ToJsonIndented();
        }

        public virtual void ScrubData()
        {

        }

        /// <summary>
        /// Queues the request for replay if the response is replayable; otherwise finalizes it.
        /// Requests without a message id are ignored.
        /// </summary>
        internal void CheckAndReplay(ILogger logger, Guid messageId, HttpRequest source, IHttpQueueService queueService)
        {
            if (messageId == default(Guid))
            {
                logger?.LogInformation($"BaseResponse.CheckAndReplay - messageId is not set; not replaying");
                return;
            }

            bool replayable;
            // 200 and 400 are never replayed. Any other status is replayed only if this response
            // also implements IReplayableApiCall and reports Replayable true; a 503 from a type
            // that doesn't implement it is finalized.
            if (this.StatusCode == (int)HttpStatusCode.OK)
            {
                replayable = false;
            }
            else if (this.StatusCode == (int)HttpStatusCode.BadRequest)
            {
                replayable = false;
            }
            else
            {
                replayable = (this as IReplayableApiCall)?.Replayable ?? false;
            }

            var request = new HttpQueueServiceRequest()
            {
                Id = messageId,
                Request = HttpRequestMetadata.FromHttpRequest(source)
            };

            if (replayable)
            {
                // Enqueue reports failure only through its return value, which is logged here.
                if (!queueService.Enqueue(request))
                    logger?.LogError($"BaseResponse.CheckAndReplay - unable to replay message id: {messageId}!");
            }
            else
            {
                queueService.Finalize(request);
            }
        }
    }
}
