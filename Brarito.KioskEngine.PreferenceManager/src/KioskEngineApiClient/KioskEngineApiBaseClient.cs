/*
 * Holds the base URL that the kiosk engine API clients inherit and share.
 */
using System.Net.Http;

namespace Brarito.KioskEngine.PreferenceManager.KioskEngineApiClient
{
    public class KioskEngineApiBaseClient
    {
        /// <summary>
        /// Static and not readonly, so any assignment changes the address used by every request
        /// built after it.
        /// </summary>
        public static string KioskEngineApiBaseUrl = "http://localhost:9002";

    }
}
