/*
 * Generic envelope for responses from the kiosk engine API. The payload of type T goes in Content,
 * next to a success flag, an HTTP status, a list of errors and an optional response time. The
 * constructors either set the status or leave it at the OK default.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Net;
using Newtonsoft.Json;
using System;

namespace KioskClientService.API.Services.KioskEngineApi
{
	public class ApiServiceBaseResponse<T>
	{
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
		[Required]
		public bool Success { get; set; }

		#region HostName

		/// <summary>
		/// Read-only and computed on every read, so each serialized response names the machine that
		/// produced it.
		/// </summary>
		[JsonProperty(Required = Newtonsoft.Json.Required.DisallowNull)]
		public string HostName
		{
			get { return Environment.MachineName; }
		}

		public void SetResponseTime(int? responseTime)
		{
			ResponseTime = responseTime;
		}

		public int? ResponseTime { get; set; } // in milliseconds

		#endregion

		[Required]
		public HttpStatusCode StatusCode { get; set; } = HttpStatusCode.OK;

		public T Content { get; set; }

		/// <summary>
		/// Starts as an empty list, so callers can add errors without checking for null.
		/// </summary>
		public IList<ResponseError> Errors { get; set; } = new List<ResponseError>();

		public ApiServiceBaseResponse(HttpStatusCode statusCode)
		{
			StatusCode = statusCode;
		}
		public ApiServiceBaseResponse(int statusCode)
		{
			StatusCode = (HttpStatusCode)statusCode;
		}
		public ApiServiceBaseResponse()
		{

		}
	}

	public class ResponseError
	{
		public string Code { get; set; }
		public string Message { get; set; }
	}
}
