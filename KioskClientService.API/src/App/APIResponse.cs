/*
 * Wraps the outcome of outbound HTTP calls and the API's own replies, and decides whether an
 * incoming request is queued for replay. APIResponse<T> is filled by one of the SetAPIResponse
 * overloads or by SetException, which record status, timing, length and a loggable form of the
 * body. Log then writes these, and CheckAndReplay either enqueues the originating HttpRequest
 * under a message id or finalizes it on the queue service. ApiBaseResponse makes the same kind of
 * replay decision for objects that are themselves the reply body. The CopyTo extensions move
 * status, errors and timing from an APIResponse<T> into a reply object.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using KioskClientService.API.Services.HttpQueue;


namespace KioskClientService.API.App
{
    public class ApiBaseResponse : IMessageScrub
    {
        /// <summary>
        /// Ignored in JSON, so the status reaches the client only as the HTTP status set by
        /// ToObjectResult, not inside the body.
        /// </summary>
        [JsonIgnore]
        public System.Net.HttpStatusCode StatusCode { get; set; } = System.Net.HttpStatusCode.OK;

        /// <summary>
        /// Left out of the JSON when null, so replies without an error carry no Error field.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Error { get; set; }

        public ApiBaseResponse() { }

        public ApiBaseResponse(HttpStatusCode statusCode)
        {
            this.StatusCode = statusCode;
        }

        public ObjectResult ToObjectResult()
        {
            return new ObjectResult(this) { StatusCode = (int)this.StatusCode }; ;
        }

        internal void CheckAndReplay(Microsoft.Extensions.Logging.ILogger logger, Guid messageId, HttpRequest source, IHttpQueueService queueService)
        {
            // An unset (default) message id means there is nothing to track on the queue, so
            // neither Enqueue nor Finalize runs.
            if (messageId == default(Guid))
            {
                logger?.LogInformation($"BaseResponse.CheckAndReplay - messageId is not set; not replaying");
                return;
            }
            // Replays only a failure other than 400 on a type that implements IReplayableApiCall
            // with Replayable true. For example, 503 on a replayable type enqueues, while 200, 400
            // or a non-replayable type finalizes.
            var canReplay = StatusCode != HttpStatusCode.OK
                        && StatusCode != HttpStatusCode.BadRequest && (this as IReplayableApiCall)?.Replayable == true;
            var item = new HttpQueueServiceRequest { Id = messageId, Request = HttpRequestMetadata.FromHttpRequest(source) };
            if (canReplay)
            {
                // A false result from Enqueue is only logged, so the request is then neither
                // queued nor finalized.
                if (!queueService.Enqueue(item))
                    logger?.LogError($"ApiBaseResponse.CheckAndReplay - unable to replay message id: {messageId}!");
            }
            else
            {
                queueService.Finalize(item);
            }
        }

        #region IMessageScrub

        /// <summary>
        /// Logs see only the type name, such as "ApiBaseResponse", so body contents stay out of log
        /// lines unless a subclass overrides this.
        /// </summary>
        public virtual System.Object Scrub()
        {
            return this.GetType().Name;
        }
        #endregion
    }

    public class APIResponse<T>
    {
        readonly Microsoft.Extensions.Logging.ILogger _logger = null;

        /// <summary>
        /// Collects entries added by SetException; the CopyTo extensions copy them out.
        /// </summary>
        public List<Error> Errors { get; set; } = new List<Error>();

        public APIResponse(System.Net.Http.HttpRequestMessage request, Microsoft.Extensions.Logging.ILogger logger)
        {
            HttpRequest = request;
            _logger = logger;
        }

        public void SetAPIResponse(System.Net.Http.HttpResponseMessage responseMessage, string content, int requestTime)
        {
            HttpResponse = responseMessage;
            Response = default(T);
            // A missing response message is recorded as 500, so a call that never produced a
            // response reads as a server error.
            StatusCode = HttpResponse != null ? HttpResponse.StatusCode : System.Net.HttpStatusCode.InternalServerError;
            ResponseContent = content;
            ResponseTime = requestTime;
            // Counts characters of the raw string, so "{\"a\":1}" gives 7. The count is kept even
            // if the body later turns out blank or fails to parse.
            ResponseLength = content != null ? content.Length : 0;
            try
            {
                // A blank or whitespace body leaves Response at default(T) and ResponseContent as
                // the raw text.
                if (string.IsNullOrEmpty(content) || string.IsNullOrWhiteSpace(content))
                    return;
                Response = JsonConvert.DeserializeObject<T>(content);
                // After a successful parse, ResponseContent becomes the scrubbed form when the
                // type supports IMessageScrub, otherwise compact JSON without nulls. Log therefore
                // never writes the raw body once parsing succeeds.
                ResponseContent = Response is IMessageScrub ? ((IMessageScrub)Response)?.Scrub()?.ToString() :
                    JsonConvert.SerializeObject(Response, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            }
            catch (Exception ex)
            {
                // A parse failure overrides the upstream status with 500 and leaves
                // ResponseContent as the raw text.
                SetException(ex, requestTime);
            }
        }

        public void SetAPIResponse(System.Net.Http.HttpResponseMessage responseMessage, T content, int requestTime)
        {
            HttpResponse = responseMessage;
            Response = default(T);
            StatusCode = HttpResponse != null ? HttpResponse.StatusCode : System.Net.HttpStatusCode.InternalServerError;
            ResponseTime = requestTime;
            // Holds the byte count only when the value is a byte array; any other value yields 0.
            ResponseLength = content is byte[] ? ((byte[])(Object)content).Length : 0;
            try
            {
                if (ResponseLength == 0)
                    return;
                Response = content;
                // Indented JSON without nulls becomes the loggable text.
                ResponseContent = JsonConvert.SerializeObject(Response, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            }
            catch (Exception ex)
            {
                SetException(ex, requestTime);
            }
        }

        public void SetException(Exception exception, int requestTime)
        {
            ResponseTime = requestTime;
            // Forces 500 whatever the upstream returned, which also makes IsSuccessStatusCode
            // false.
            StatusCode = System.Net.HttpStatusCode.InternalServerError;
            Exception = exception;
            // For example, an exception "Timeout" with inner "Socket closed" gives "StatusCode:
            // InternalServerError, Message: Timeout, Inner: Socket closed", and the error code is
            // the enum name "InternalServerError".
            var msg = string.Format("StatusCode: {0}, Message: {1}", System.Net.HttpStatusCode.InternalServerError, exception.Message);
            if (exception.InnerException != null)
                msg += ", Inner: " + exception.InnerException.Message;
            Errors.Add(new Error { Code = StatusCode.ToString(), Message = msg });
            _logger?.LogError(exception, msg);
        }

        public void Log(bool responseContentLoggingEnabled = true)
        {
            // Nothing is logged when no request message was supplied.
            if (HttpRequest != null)
            {
                _logger?.LogInformation(string.Format("Request: {0}, Uri: {1}, Status: {2}, Time:{3}, Length:{4}",
                 HttpRequest.Method, HttpRequest.RequestUri, StatusCode, ResponseTime, ResponseLength));
                // Writes the scrubbed or re-serialized form set by SetAPIResponse, or the raw text
                // if parsing failed or was skipped.
                if (responseContentLoggingEnabled && ResponseContent != null)
                    _logger?.LogInformation("Response Content: " + ResponseContent);
            }
        }

        internal void CheckAndReplay(Guid messageId, HttpRequest source, IHttpQueueService queueService)
        {
            // Calls whose body type cannot be replayable are ignored entirely: no enqueue and no
            // finalize.
            if (!(typeof(IReplayableApiCall).IsAssignableFrom(typeof(T))))
                return;
            if (messageId == default(Guid))
            {
                _logger?.LogInformation($"ApiResponse.CheckAndReplay - messageId is not set; not replaying");
                return;
            }
            // Success always finalizes, and a failure with no parsed body (such as a 503 with an
            // empty body) always replays. Otherwise the body's Replayable flag decides, so unlike
            // ApiBaseResponse a 400 can be replayed here.
            var canReplay = IsSuccessStatusCode ? false
                : Response == null ? true
                : (Response as IReplayableApiCall)?.Replayable == true;
            _logger?.LogInformation($"APIResponse.CheckAndReplay - id: {messageId}, api: {Microsoft.AspNetCore.Http.Extensions.UriHelper.GetDisplayUrl(source)}, replay: {canReplay}");
            var item = new HttpQueueServiceRequest { Id = messageId, Request = HttpRequestMetadata.FromHttpRequest(source) };
            if (canReplay)
            {
                if (!queueService.Enqueue(item))
                    _logger?.LogError($"ApiResponse.CheckAndReplay - unable to replay message id: {messageId}!");
            }
            else
            {
                queueService.Finalize(item);
            }
        }

        public System.Net.Http.HttpRequestMessage HttpRequest { get; set; }
        public System.Net.Http.HttpResponseMessage HttpResponse { get; set; }
        public T Response { get; set; }
        public string RequestContent { get; set; }
        public string ResponseContent { get; set; }
        public int? ResponseTime { get; set; }
        public int ResponseLength { get; set; }


        /// <summary>
        /// Returns the name of the computer on which this HTTP client is running.
        /// </summary>
        public string HostName => System.Environment.MachineName;

        /// <summary>
        /// Returns the status of this request.
        /// </summary>
        public HttpStatusCode StatusCode { get; set; }

        /// <summary>
        /// Returns a value in indicating if the status code indicates success.
        /// </summary>
        public bool IsSuccessStatusCode
        {
            get
            {
                // Without a response message the call counts as failed, even if StatusCode was set
                // by hand.
                if (HttpResponse == null)
                    return false;
                // The range is inclusive: 204 is success and 302 is not.
                return ((int)StatusCode >= 200 && (int)StatusCode <= 299);
            }
        }

        public Exception Exception { get; set; }
    }

    public static class APIResponseExtensions
    {
        public static APIResponse<T> CopyTo<T>(this APIResponse<T> apiResponse, BaseResponse baseResponse)
        {
            // Appends each error as a new Error without clearing existing ones, and returns the
            // same APIResponse<T> so calls can be chained.
            baseResponse.Success = apiResponse.IsSuccessStatusCode;
            apiResponse.Errors.ForEach(x => baseResponse.Errors.Add(new Error { Code = x.Code, Message = x.Message }));
            baseResponse.StatusCode = (int)apiResponse.StatusCode; baseResponse.ResponseTime = apiResponse.ResponseTime;
            return apiResponse;
        }

        public static void CopyTo<T>(this APIResponse<T> apiResponse, ApiBaseResponse baseResponse)
        {
            // Flattens all collected errors into the single Error string through ToJson. A null
            // list leaves Error null, which then drops out of the JSON.
            baseResponse.Error = apiResponse.Errors?.ToJson();
            baseResponse.StatusCode = apiResponse.StatusCode;
        }
    }

    public class ApplicationResponse : BaseResponse, IMessageScrub
    {
        /// <summary>
        /// Starts as a success, with 200 passed to BaseResponse.
        /// </summary>
        public ApplicationResponse():base(200)
        {
            this.Success = true;
        }

        /// <summary>
        /// Unlike ApiBaseResponse, logs get the full indented JSON of this response.
        /// </summary>
        public override System.Object Scrub()
        {
            return this.ToJsonIndented();
        }
    }

}
