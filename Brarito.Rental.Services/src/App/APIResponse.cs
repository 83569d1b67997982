/*
 * Records one HTTP exchange with its request, raw and parsed body, timing and errors. The string
 * form of SetAPIResponse parses JSON into T, and a parse failure goes through SetException, which
 * forces status 500 and adds an Error. The typed form stores an already-built T. Log then writes a
 * summary through the optional logger.
 */
using Brarito.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;

namespace Brarito.Rental.Services.App
{
	/// <summary>
	/// One call to the kiosk client service: the request, the raw and parsed response, timing and errors.
	/// </summary>
	public class APIResponse<T>
	{
		private readonly LogHelper _logger;

		public APIResponse(HttpRequestMessage request, LogHelper logger)
		{
			HttpRequest = request;
			_logger = logger;
		}

		public List<Error> Errors { get; set; } = new List<Error>();
		public HttpRequestMessage HttpRequest { get; set; }

		/// <summary>
		/// The server that answered: the host the body names, else the host the request went to.
		/// </summary>
		public string HostName => (Response as Brarito.Rental.Model.BaseResponse)?.HostName ?? HttpRequest?.RequestUri?.Host;
		public HttpResponseMessage HttpResponse { get; set; }
		public T Response { get; set; }
		public string RequestContent { get; set; }
		public string ResponseContent { get; set; }
		public int? ResponseTime { get; set; }
		public int ResponseLength { get; set; }
		public HttpStatusCode StatusCode { get; set; }
		public Exception Exception { get; set; }

		public bool IsSuccessStatusCode
		{
			get
			{
				// Without a response message the call counts as failed; otherwise any 2xx code
				// passes, so 204 is success and 302 is not.
				if (HttpResponse == null)
					return false;
				return (int)StatusCode >= 200 && (int)StatusCode <= 299;
			}
		}

		public void SetAPIResponse(HttpResponseMessage responseMessage, string content, int requestTime)
		{
			HttpResponse = responseMessage;
			// Reset first, so empty content or a failed parse leaves the default value rather than
			// one left over from an earlier call.
			Response = default(T);
			StatusCode = HttpResponse != null ? HttpResponse.StatusCode : HttpStatusCode.InternalServerError;
			ResponseContent = content;
			ResponseTime = requestTime;
			ResponseLength = content != null ? content.Length : 0;
			try
			{
				if (string.IsNullOrWhiteSpace(content))
					return;
				Response = JsonConvert.DeserializeObject<T>(content);
				// ResponseContent is then replaced: an IMessageScrub result supplies its own text
				// through Scrub(), and any other T is reserialized compactly with null properties
				// dropped, so the logged text can differ from the raw body.
				ResponseContent = Response is IMessageScrub ? ((IMessageScrub)Response).Scrub()?.ToString() :
					JsonConvert.SerializeObject(Response, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
			}
			catch (Exception ex)
			{
				// This overwrites StatusCode with 500 even if the server answered 2xx, so
				// IsSuccessStatusCode then reports false.
				SetException(ex, requestTime);
			}
		}

		/// <summary>
		/// Leaves ResponseContent as it was; ResponseLength is the array length only when T is
		/// byte[], else 0.
		/// </summary>
		public void SetAPIResponse(HttpResponseMessage responseMessage, T content, int requestTime)
		{
			HttpResponse = responseMessage;
			StatusCode = HttpResponse != null ? HttpResponse.StatusCode : HttpStatusCode.InternalServerError;
			ResponseTime = requestTime;
			ResponseLength = content is byte[] ? ((byte[])(object)content).Length : 0;
			Response = content;
		}

		public void SetException(Exception exception, int requestTime)
		{
			ResponseTime = requestTime;
			StatusCode = HttpStatusCode.InternalServerError;
			Exception = exception;
			// An exception "Timeout" with inner "Socket closed" gives "StatusCode:
			// InternalServerError, Message: Timeout, Inner: Socket closed", and each call adds one
			// more Error.
			var msg = string.Format("StatusCode: {0}, Message: {1}", HttpStatusCode.InternalServerError, exception.Message);
			if (exception.InnerException != null)
				msg += ", Inner: " + exception.InnerException.Message;
			Errors.Add(new Error { Code = StatusCode.ToString(), Message = msg });
			_logger?.Log(msg, exception, LogEntryType.Error);
		}

		public void Log(bool logRequest = true, bool logResponse = true)
		{
			if (HttpRequest == null)
				return;
			_logger?.Log(string.Format("Request: {0}, Uri: {1}, Status: {2}, Time:{3}, Length:{4}",
				HttpRequest.Method, HttpRequest.RequestUri, StatusCode, ResponseTime, ResponseLength));
			if (logRequest && RequestContent != null)
				_logger?.Log("Request Content: " + RequestContent);
			if (logResponse && ResponseContent != null)
				_logger?.Log("Response Content: " + ResponseContent);
		}
	}
}
