/*
 * Holds personalization API settings and builds the authentication header from ApiKey.
 */
using KioskClientService.API.App;
using System.Collections.Generic;

namespace KioskClientService.API.Services.Personalization
{
    public class PersonalizationConfigs
    {
        private const string AUTH_HEADER = "Authorization";
        public bool LiveCall { get; set; }

        public string Url { get; set; }

        public int? Timeout { get; set; }

        public string ApiKey { get; set; }

        /// <summary>
        /// Builds a new list on each call, so a caller can add headers to it without changing later
        /// results.
        /// </summary>
        public List<Header> GetAuthHeaders()
        {
            List<Header> headers = new List<Header>();
            // With an ApiKey of abc123, this header's value is "bearer abc123".
            headers.Add(new Header(AUTH_HEADER, "bearer " + ApiKey));
            return headers;
        }
    }
}
