/*
 * Base for HTTP clients that send JSON requests and get back a WebResult with the deserialized
 * body, HTTP status, network failure status and elapsed milliseconds. Subclasses choose the
 * blocking call or the async call. Both serialize the payload as UTF-8 JSON and URL-decode the
 * response text before deserializing it. Both turn any exception into a logged result with status
 * InternalServerError instead of throwing. LogResponse then reports such results for responses
 * that carry a Success flag and an error list.
 */
using Newtonsoft.Json;
using Brarito.Core;
using Brarito.Rental.Model;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace Brarito.Rental.Services
{
    public class BaseClientService
    {
        protected class WebResult<T>
        {
            public T Response { get; set; }

            /// <summary>
            /// Elapsed time of the whole call in milliseconds, filled in on both success and
            /// failure.
            /// </summary>
            public long Duration { get; set; }

            /// <summary>
            /// Only the blocking call sets this, and only when the failure was a WebException;
            /// otherwise it keeps its default.
            /// </summary>
            public WebExceptionStatus ExceptionStatus { get; set; }

            public HttpStatusCode StatusCode { get; set; }

            /// <summary>
            /// A result whose status was never set holds 0 and so counts as unsuccessful; for
            /// example 204 passes and 302 fails.
            /// </summary>
            public bool IsSuccessStatusCode => (int)StatusCode >= 200 && (int)StatusCode < 300;
        }

        protected class Methods
        {
            public const string Get = "GET";

            public const string Post = "POST";
        }

        protected void LogResponse<T>(string description, WebResult<T> webResult) where T : BaseResponse
        {
            // A null result, a null response or a Success value of false is logged as "failed".
            LogHelper.Instance.Log(string.Format("{0} {1}. Service Call Duration: {2}", description, ((BaseResponse)webResult?.Response)?.Success == true ? "successful" : "failed", webResult?.Duration));
            // Each error goes on its own line, and the block is logged only when at least one
            // error exists.
            if (((BaseResponse)webResult?.Response)?.Errors != null && webResult.Response.Errors.Count > 0)
            {
                StringBuilder stringBuilder = new StringBuilder();
                foreach (Error error in webResult.Response.Errors)
                {
                    stringBuilder.AppendLine("Error code " + error.Code + ", Message " + error.Message);
                }
                LogHelper.Instance.Log(stringBuilder.ToString());
            }
        }

        /// <summary>
        /// Blocking request without a body.
        /// </summary>
        protected WebResult<T> ExecuteWebRequest<T>(Uri uri, string method, int timeout = 3000)
        {
            return ExecuteWebRequest<T>(uri, null, method, timeout);
        }

        protected WebResult<T> ExecuteWebRequest<T>(Uri uri, object requestPayload, string method, int timeout = 3000)
        {
            WebResult<T> webResult = new WebResult<T>();
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            try
            {
                WebRequest webRequest = WebRequest.Create(uri);
                webRequest.Method = method;
                // Set before the body is written, so it limits GetRequestStream as well as
                // GetResponse.
                webRequest.Timeout = timeout;
                // Without a payload, the request declares an empty body with content length zero
                // and no content type.
                if (requestPayload == null)
                {
                    webRequest.ContentLength = 0L;
                }
                else
                {
                    webRequest.ContentType = "application/json";
                    string s = JsonConvert.SerializeObject(requestPayload);
                    Stream requestStream = webRequest.GetRequestStream();
                    byte[] bytes = Encoding.UTF8.GetBytes(s);
                    requestStream.Write(bytes, 0, bytes.Length);
                    requestStream.Close();
                }

                // With HttpWebRequest, 4xx and 5xx responses make GetResponse throw a
                // WebException, so this branch in practice runs for successful responses and sets
                // the status there.
                using (WebResponse response = webRequest.GetResponse())
                {
                    using (StreamReader streamReader = new StreamReader(response.GetResponseStream()))
                    {
                        string value = streamReader.ReadToEnd();
                        // The body is URL-decoded before JSON parsing, so percent-encoded text in
                        // the response becomes plain characters first.
                        value = HttpUtility.UrlDecode(value);
                        webResult.Response = JsonConvert.DeserializeObject<T>(value);
                        HttpWebResponse httpWebResponse = response as HttpWebResponse;
                        if (httpWebResponse != null)
                        {
                            webResult.StatusCode = httpWebResponse.StatusCode;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WebException ex2 = ex as WebException;
                if (ex2 != null)
                {
                    webResult.ExceptionStatus = ex2.Status;
                }

                // Every failure, whether from the network, an HTTP error status or
                // deserialization, is reported as InternalServerError; the network detail is kept
                // only in ExceptionStatus.
                webResult.StatusCode = HttpStatusCode.InternalServerError;
                LogHelper.Instance.Log($"Error in ExecuteGetWebRequest. Uri: {uri}  {ex}");
            }

            // Duration covers request creation, body upload, the response and deserialization.
            stopwatch.Stop();
            webResult.Duration = stopwatch.ElapsedMilliseconds;
            return webResult;
        }

        /// <summary>
        /// Unlike the blocking call, this one enforces the timeout itself by racing the response
        /// against a delay, and it reads the body only for status 200.
        /// </summary>
        protected async Task<WebResult<T>> ExecuteAsyncWebRequest<T>(Uri uri, object requestPayload, string method, int timeout = 3000)
        {
            WebResult<T> result = new WebResult<T>();
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            try
            {
                WebRequest request = WebRequest.Create(uri);
                request.Method = method;
                if (requestPayload == null)
                {
                    request.ContentLength = 0L;
                }
                else
                {
                    request.ContentType = "application/json";
                    string serialized = JsonConvert.SerializeObject(requestPayload);
                    Stream requestStream = request.GetRequestStream();
                    byte[] bytes = Encoding.UTF8.GetBytes(serialized);
                    requestStream.Write(bytes, 0, bytes.Length);
                    requestStream.Close();
                }

                request.Timeout = timeout;
                Task<WebResponse> webRequestTask = request.GetResponseAsync();
                // The token source exists only to cancel the delay task once the response wins, so
                // no timer keeps running.
                using (CancellationTokenSource timeoutCancellationTokenSource = new CancellationTokenSource())
                {
                    // If the delay wins, the request is aborted and any late response is disposed.
                    if (await Task.WhenAny(webRequestTask, Task.Delay(timeout, timeoutCancellationTokenSource.Token)).ConfigureAwait(continueOnCapturedContext: false) != webRequestTask)
                    {
                        request.Abort();
                        // The continuation is discarded on purpose; it runs only if the aborted
                        // request still completes, and then closes that response.
                        _ = webRequestTask.ContinueWith(t => t.Result.Dispose(), TaskContinuationOptions.OnlyOnRanToCompletion);
                        LogHelper.Instance.Log($"Error in ExecuteGetWebRequest. Uri: {uri}  Request timed out with timeout of {timeout}");
                        // A timeout is reported as InternalServerError with no response and no
                        // ExceptionStatus.
                        result.StatusCode = HttpStatusCode.InternalServerError;
                    }
                    else
                    {
                        // Stops the pending delay now that the response arrived first.
                        timeoutCancellationTokenSource.Cancel();
                        using (WebResponse webResponse = await request.GetResponseAsync())
                        {
                            HttpWebResponse httpWebResponse;
                            if ((httpWebResponse = (webResponse as HttpWebResponse)) != null)
                            {
                                result.StatusCode = httpWebResponse.StatusCode;
                            }

                            // Any status other than 200 only logs and leaves Response null, so a
                            // 201 result, for example, reports a success status with no Response.
                            if (httpWebResponse?.StatusCode == HttpStatusCode.OK)
                            {
                                using (StreamReader streamReader = new StreamReader(webResponse.GetResponseStream()))
                                {
                                    string value = await streamReader.ReadToEndAsync().ConfigureAwait(continueOnCapturedContext: false);
                                    value = HttpUtility.UrlDecode(value);
                                    result.Response = JsonConvert.DeserializeObject<T>(value);
                                }
                            }
                            else
                            {
                                LogHelper.Instance.Log($"Error in ExecuteGetWebRequest. Uri: {uri}  HttpWebResponse StatusCode: {httpWebResponse?.StatusCode}");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions raised here, including those the request throws for error statuses,
                // end up as InternalServerError.
                LogHelper.Instance.Log($"Error in ExecuteGetWebRequest. Uri: {uri}  {ex}");
                result.StatusCode = HttpStatusCode.InternalServerError;
            }

            stopwatch.Stop();
            result.Duration = stopwatch.ElapsedMilliseconds;
            return result;
        }
    }
}
