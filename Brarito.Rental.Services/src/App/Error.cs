/*
 * Code and message pair, where deserializing rejects an explicit null for either field.
 */
using Newtonsoft.Json;

namespace Brarito.Rental.Services.App
{
	public class Error
	{
		[JsonProperty(Required = Required.DisallowNull)]
		public string Code { get; set; }
		[JsonProperty(Required = Required.DisallowNull)]
		public string Message { get; set; }
	}
}
