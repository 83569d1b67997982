/*
 * Abstract result envelope holding a success flag, an error list, a status code, a timing and the
 * serving machine's name, serialized with Newtonsoft.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Brarito.Rental.Services.App
{
	public abstract class BaseResponse
	{
		/// <summary>
		/// Include keeps Success in the JSON even when it is false.
		/// </summary>
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
		public bool Success { get; set; }
		public IList<Error> Errors { get; set; } = new List<Error>();
		[JsonProperty(Required = Required.DisallowNull)]
		public string HostName => Environment.MachineName;

		protected BaseResponse(int statusCode)
		{
			StatusCode = statusCode;
		}

		public int StatusCode { get; set; }
		public int? ResponseTime { get; set; }
	}
}
