/*
 * Builds HTTP requests from a base URL, an endpoint, headers and a JSON or multipart body, sends
 * them through the injected HttpClient, and wraps the outcome in an APIResponse. The endpoint
 * overload of SendRequestAsync creates the message with GenerateRequest and hands it to the
 * message overload. That overload starts a per-call cancellation timer, records a request
 * snapshot, stores the response or the exception with the elapsed time, then logs. DownloadFile
 * follows the same pattern for the bytes of a GET.
 */
using Brarito.Core;
using Brarito.Rental.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Brarito.Rental.Services.App
{
    public class HttpService : IHttpService
    {
		private readonly LogHelper _logger;
		private readonly HttpClient _httpClient;

		/// <summary>
		/// Milliseconds passed to CancelAfter when a call gives no timeout, so 20000 gives 20
		/// seconds.
		/// </summary>
		public int Timeout { get; set; } = 20000;

		public HttpService(LogHelper logger, HttpClient httpClient)
		{
			_logger = logger;
			_httpClient = httpClient;
		}
		public HttpRequestMessage GenerateRequest(string baseUrl, string endpoint, object requestObject, HttpMethod method, List<Header> headers = null, bool isForm = false)
		{
			Uri url;
			// With no base URL the endpoint must be an absolute URI, or the Uri constructor
			// throws; that exception reaches the caller of SendRequestAsync because it is raised
			// before the try.
			if (string.IsNullOrEmpty(baseUrl))
			{
				url = new Uri(endpoint);
			}
			else
			{
				// Trimming avoids a double slash, so a base ending in "/api/" with endpoint
				// "items" becomes ".../api/items"; a leading slash on the endpoint is not removed.
				baseUrl = baseUrl.TrimEnd('/');
				url = new Uri(baseUrl + "/" + endpoint);
			}
			var httpRequest = new HttpRequestMessage(method, url);
			if (headers != null)
			{
				headers.ForEach(header => httpRequest.Headers.Add(header.Key, header.Value));
			}
			if (requestObject != null)
			{
				httpRequest.Content = new StringContent(JsonConvert.SerializeObject(requestObject, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }), Encoding.UTF8, "application/json");
			}

			// This replaces the JSON body set above, and if requestObject is not
			// MultipartFormDataContent the cast yields null and the request has no content.
			if (isForm)
			{
				httpRequest.Content = requestObject as MultipartFormDataContent;
			}

			return httpRequest;
		}
		public async Task<APIResponse<T>> SendRequestAsync<T>(string baseUrl,
		string endpoint, object requestObject, HttpMethod method,
		List<Header> headers = null, bool isForm = false, int? timeout = null, [CallerMemberName] string callerMethod = "", [CallerFilePath] string callerLocation = "",
		object originalRequestObject = null, bool logRequest = true, bool logResponse = true)
		{
			using (var genRequest = GenerateRequest(baseUrl, endpoint, requestObject, method, headers, isForm))
			{
				// The original object, when given, is what the logged snapshot is built from;
				// otherwise it is the object that was sent.
				return await SendRequestAsync<T>(genRequest, timeout, callerMethod, callerLocation, originalRequestObject ?? requestObject, logRequest, logResponse);
			}
		}

		public async Task<APIResponse<T>> SendRequestAsync<T>(HttpRequestMessage request, int? timeout = null, [CallerMemberName] string callerMethod = "", [CallerFilePath] string callerLocation = "",
		object originalRequestObject = null, bool logRequest = true, bool logResponse = true)
		{
			using (request)
			{
				var timeoutTokenSource = new System.Threading.CancellationTokenSource();
				// Timeout cancellation surfaces as an exception from SendAsync and is recorded by
				// the catch below like any other failure.
				timeoutTokenSource.CancelAfter(timeout ?? Timeout);
				var apiResponse = new APIResponse<T>(request, _logger);
				var sw = new Stopwatch();
				sw.Start();
				try
				{
					var requestContent = request.Content == null ? null : await request.Content.ReadAsStringAsync();
					// Types implementing IMessageScrub supply their own logged form, so the raw
					// body text is not stored for them.
					if (originalRequestObject is IMessageScrub)
					{
						apiResponse.RequestContent = ((IMessageScrub)originalRequestObject).Scrub()?.ToString();
					}
					else if (!string.IsNullOrEmpty(requestContent))
					{
						// Serializing the already-JSON text again stores it as one quoted, escaped
						// string.
						apiResponse.RequestContent = JsonConvert.SerializeObject(requestContent, Formatting.None);
					}
					using (var result = await _httpClient.SendAsync(request, timeoutTokenSource.Token))
					{
						sw.Stop();
						var requestTime = sw.ElapsedMilliseconds;
						var responseString = result.Content == null ? null : await result.Content.ReadAsStringAsync();
						apiResponse.SetAPIResponse(result, responseString, (int)requestTime);
					}
				}
				catch (Exception ex)
				{
					sw.Stop();
					apiResponse.SetException(ex, (int)sw.ElapsedMilliseconds);
				}

				apiResponse.Log(logRequest, logResponse);
				return apiResponse;
			}
		}

		public async Task<APIResponse<byte[]>> DownloadFile(string url, int? timeout, [CallerMemberName] string callerMethod = "", [CallerFilePath] string callerLocation = "")
		{
			var timeoutTokenSource = new System.Threading.CancellationTokenSource();
			timeoutTokenSource.CancelAfter(timeout ?? Timeout);
			using (var request = new HttpRequestMessage(HttpMethod.Get, url))
			{
				var apiResponse = new APIResponse<byte[]>(request, _logger);
				var sw = new Stopwatch();
				sw.Start();
				try
				{
					using (var result = await _httpClient.GetAsync(url, timeoutTokenSource.Token))
					{
						sw.Stop();

						// Only a success status stores the result; otherwise the APIResponse keeps
						// just what its constructor set.
						if (result.IsSuccessStatusCode)
						{

							var binaryData = await result.Content.ReadAsByteArrayAsync();
							apiResponse.SetAPIResponse(result, binaryData, (int)sw.ElapsedMilliseconds);
						}
					}
				}
				catch (Exception ex)
				{
					sw.Stop();
					apiResponse.SetException(ex, (int)sw.ElapsedMilliseconds);
				}

				apiResponse.Log(true, false);
				return apiResponse;
			}
		}
	}
}
