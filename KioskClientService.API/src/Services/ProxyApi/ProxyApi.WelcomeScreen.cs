using System;
using System.Net.Http;
using System.Threading.Tasks;
using KioskClientService.API.App;

namespace KioskClientService.API.Services.ProxyApi
{
    partial class ProxyApi
    {
        /// <summary>
        /// The welcome-screen assets of the kiosk; with latestChange the proxy sends only the list
        /// changed since then.
        /// </summary>
        public async Task<APIResponse<GetWelcomeScreenAssetsResponse>> GetWelcomeScreenAssets(long kioskId, DateTime? latestChange)
        {
            string latestChangeParam = latestChange.HasValue ? latestChange.Value.ToString("yyyy-MM-ddTHH:mm:ss") : "null";
            string api = _cms + $"/welcomescreenassets/kiosk/{kioskId}?latestChange=" + latestChangeParam;

            return await _httpService.SendRequest<GetWelcomeScreenAssetsResponse>(ProxyApiUrl, api, null, HttpMethod.Get, GetHeaders(kioskId), true);
        }
    }
}
