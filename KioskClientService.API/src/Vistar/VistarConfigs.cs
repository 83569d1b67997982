/*
 * Holds a URL, an optional timeout, a network id and an API key for an external client; GetConfigs
 * builds a new instance by copying the four matching IApplicationConfiguration values.
 */
using KioskClientService.API.Services.Configuration;

namespace KioskClientService.API.Vistar
{
    public class VistarConfigs
    {
        public string Url { get; set; }
        public int? Timeout { get; set; }
        public string NetworkId { get; set; }
        public string APIKey { get; set; }

        /// <summary>
        /// Gets the <see cref="VistarConfigs"/> from <see cref="IApplicationConfiguration"/> 
        /// </summary>
        /// <param name="applicationConfiguration"></param>
        /// <returns></returns>
        public static VistarConfigs GetConfigs(IApplicationConfiguration applicationConfiguration)
        {
            // Builds a new object on each call, reading the configuration values at the moment of
            // the call.
            return new VistarConfigs
            {
                Url = applicationConfiguration.VistarUrl,
                Timeout = applicationConfiguration.VistarTimeout,
                NetworkId = applicationConfiguration.VistarNetworkId,
                APIKey = applicationConfiguration.VistarAPIKey,
            };
        }
    }
}
