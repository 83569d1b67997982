/*
 * Response body carrying an optional error text, which is left out of the JSON when null.
 */
using Newtonsoft.Json;

namespace Brarito.Rental.Services.App
{
    public class ApiBaseResponse
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Error { get; set; }
    }
}
