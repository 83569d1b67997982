/*
 * Sends HTTP requests through the injected HttpClient and reports their timing and outcome. The
 * public overloads build an HttpRequestMessage with GenerateRequest, using plain, gzip or deflate
 * JSON content, and pass it to one of two senders. The generic sender fills an APIResponse<T> with
 * the request content, the response text, the elapsed time or the caught exception, and logs it.
 * The non-generic sender returns the raw HttpResponseMessage and logs a summary. Both senders
 * cancel after Timeout milliseconds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using KioskClientService.API.Services.HttpQueue;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace KioskClientService.API.App
{
    public class HttpService : IHttpService
    {
        private readonly ILogger<HttpService> _logger;
        private readonly HttpClient _httpClient;
        /// <summary>
        /// In milliseconds, so 20000 means 20 seconds. It is read at the start of each send, so a
        /// change affects only later sends.
        /// </summary>
        public int Timeout { get; set; } = 20000;

        public HttpService(
            ILogger<HttpService> logger,
            HttpClient httpClient
        )
        {
            _logger = logger;
            this._httpClient = httpClient;
        }

        /// <summary>
        /// Matches the HttpExtensions content converters, so one request builder serves plain, gzip
        /// and deflate bodies.
        /// </summary>
        private delegate HttpContent ContentGenerator(object source);

        private HttpRequestMessage GenerateRequest(ContentGenerator generator, string baseUrl, string endpoint, object requestObject, HttpMethod method, List<Header> headers = null)
        {
            Uri requestUri;
            if (string.IsNullOrEmpty(baseUrl))
            {
                requestUri   = new Uri(endpoint);
            }
            else
            {
                baseUrl = baseUrl.TrimEnd('/');
                requestUri   = new Uri(baseUrl + "/" + endpoint);
            }
            var httpRequest = new HttpRequestMessage(method,requestUri);
            // Headers go on the request's own header collection, not on its content.
            headers?.ForEach(delegate(Header header) { httpRequest.Headers.Add(header.Key, header.Value);});
            // A null object leaves the request with no content, as for a GET without a body.
            if (requestObject!=null)
            {
                httpRequest.Content = generator(requestObject);
            }
            return httpRequest;
        }

        public async Task<APIResponse<T>> SendRequest<T>(string baseUrl, string endpoint, object requestObject, HttpMethod method, List<Header> headers = null, bool logResponseContent = true)
        {
            // The using disposes the request and its content only after the awaited send has
            // finished.
            using (var genRequest= this.GenerateRequest(HttpExtensions.ToStandardPayloadContent, baseUrl, endpoint, requestObject, method, headers))
            {
                return await SendRequest<T>(genRequest, logResponseContent);
            }
        }

        public async Task<APIResponse<T>> SendGZipRequest<T>(string baseUrl, string endpoint, object requestObject, HttpMethod method, List<Header> headers = null,
            bool logResponseContent = true)
        {
            using (var genRequest = this.GenerateRequest(HttpExtensions.ToGZipPayloadContent, baseUrl, endpoint, requestObject, method, headers))
            {
                return await SendRequest<T>(genRequest, logResponseContent);
            }
        }
        public async Task<APIResponse<T>> SendDeflateRequest<T>(string baseUrl, string endpoint, object requestObject, HttpMethod method, List<Header> headers = null,
            bool logResponseContent = true)
        {
            using (var genRequest= this.GenerateRequest(HttpExtensions.ToDeflatePayloadContent, baseUrl, endpoint, requestObject, method, headers))
            {
                return await SendRequest<T>(genRequest, logResponseContent);
            }
        }

        public async Task<HttpResponseMessage> SendRequest(string baseUrl, string endpoint, object requestObject, HttpMethod method, List<Header> headers = null, bool logResponseContent = true)
        {
            using (var genRequest= this.GenerateRequest(HttpExtensions.ToStandardPayloadContent, baseUrl, endpoint, requestObject, method, headers))
            {
                return await SendRequest(genRequest, logResponseContent);
            }
        }

        public async Task<APIResponse<T>> SendRequest<T>(HttpRequestMessage request, bool logResponseContent = true)
        {
            var cts = new CancellationTokenSource();
            // The token is passed to SendAsync, so a send still running after Timeout is cancelled
            // and handled by the catch below.
            cts.CancelAfter(this.Timeout);
            var apiResponse = new APIResponse<T>(request, this._logger);
            var sw = new Stopwatch();
            sw.Start();
            try
            {
                if (request.Content == null)
                {
                    apiResponse.RequestContent = null;
                }
                else
                {
                    // Content that implements IMessageScrub is logged through Scrub; any other
                    // content is serialized as the HttpContent object itself.
                    apiResponse.RequestContent = request.Content is IMessageScrub
                        ? (request.Content as IMessageScrub)?.Scrub()?.ToString()
                        : JsonConvert.SerializeObject(request.Content, Formatting.None);
                }
                var result = await this._httpClient.SendAsync(request, cts.Token);
                // The clock stops as soon as SendAsync returns, so the recorded time does not
                // include reading the body.
                sw.Stop();
                long requestTime = sw.ElapsedMilliseconds;
                var res = result.Content != null ? await result.Content.ReadAsStringAsync() : null;
                apiResponse.SetAPIResponse(result, res, (int)requestTime);
            }
            catch (Exception e)
            {
                // Reached on any failure, including cancellation by the timeout. The exception and
                // the time elapsed so far are stored on the response instead of being thrown.
                sw.Stop();
                apiResponse.SetException(e, (int)sw.ElapsedMilliseconds );
            }

            apiResponse.Log(logResponseContent);
            return apiResponse;
        }

        public async Task<HttpResponseMessage> SendRequest(HttpRequestMessage request, bool logResponseContent = true)
        {
            var cts = new CancellationTokenSource();
            cts.CancelAfter(this.Timeout);
            HttpResponseMessage result = null;
            var sw = new Stopwatch();
            sw.Start();
            var builder = new StringBuilder();
            try
            {
                if (request != null)
                {
                    builder.Append($"Request: ").Append(request.Method).AppendLine($", Uri: {request.RequestUri}");
                }

                // A null request makes SendAsync throw, and the catch below logs it.
                result = await this._httpClient.SendAsync(request, cts.Token);

                if (result != null)
                {
                    builder.Append($"Status: ").Append(result.StatusCode);

                    if (result.Content != null)
                    {
                        // The body is read only for the log line: its length is always logged, and
                        // its text only when logResponseContent is true.
                        var content = await result.Content.ReadAsStringAsync();
                        builder.Append($", Response Length: ").Append(content.Length);
                        if (logResponseContent)
                        {
                            builder.Append($", Content: ").Append(content);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // After an exception the method returns null, so callers must check the result.
                _logger?.LogError(e, "Exception occured!");
            }
            finally
            {
                sw.Stop();
                // Runs in finally, so the timing and any partial summary are logged even when the
                // send fails, e.g. "Request: GET, Uri: ...", "Status: OK, Response Length: 12",
                // "Time: 35".
                builder.AppendLine($"Time: {sw.ElapsedMilliseconds}");
                _logger.LogInformation(builder.ToString());
            }
            return result;
        }

        public async Task<APIResponse<byte[]>> DownloadFile(string url)
        {
            using (var request = new HttpRequestMessage(HttpMethod.Get, url))
            {
                var apiResponse = new APIResponse<byte[]>(request, this._logger);
                var sw = new Stopwatch();
                sw.Start();
                try
                {

                    // No cancellation token is passed, so Timeout does not bound this call. The
                    // request message above is only handed to APIResponse.
                    using (var result = await this._httpClient.GetAsync(url))
                    {
                        // For a non-success status SetAPIResponse is not called, so apiResponse
                        // stays as its constructor left it.
                        if (result.IsSuccessStatusCode)
                        {
                            var res = await result.Content.ReadAsByteArrayAsync();
                            apiResponse.SetAPIResponse(result, res, (int)sw.ElapsedMilliseconds);
                        }
                    }
                }
                catch (Exception e)
                {
                    apiResponse.SetException(e, (int) sw.ElapsedMilliseconds);
                }

                // Passing false keeps the downloaded bytes out of the log.
                apiResponse.Log(false);
                return apiResponse;
            }
        }
    }
}
