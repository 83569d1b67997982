/*
 * Base for category settings that holds a back-reference to its kiosk configuration.
 */
using Newtonsoft.Json;

namespace KioskClientService.API.Services.Configuration
{
    public class BaseCategorySetting
    {
        /// <summary>
        /// Newtonsoft.Json leaves this reference out of serialization and deserialization.
        /// </summary>
        [JsonIgnore]
        public IKioskConfiguration ParentKioskConfiguration { get; set; }
    }
}
