using System.Collections.Generic;
using Brarito.Core;
using Newtonsoft.Json;

namespace Brarito.Rental.Model
{
    /// <summary>
    /// The common body of the kiosk client service's responses, and of the engine API's own.
    /// </summary>
    public class BaseResponse
    {
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool Success { get; set; }

        public string HostName { get; set; }

        public List<Error> Errors { get; set; } = new List<Error>();

        public int StatusCode { get; set; }

        public int? ResponseTime { get; set; }

        public void AddError(string code, string message)
        {
            Errors.Add(new Error { Code = code, Message = message });
        }

        /// <summary>
        /// The text logged for this response; types holding personal data override ScrubData.
        /// </summary>
        public virtual object Scrub()
        {
            return this.ToJson();
        }

        public virtual void ScrubData()
        {
        }
    }
}
