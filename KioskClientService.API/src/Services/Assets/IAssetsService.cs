/*
 * Refreshes assets from start screen details and fills in local paths on assets.
 * IsNotAValidAlreadyDownloadedAsset gives a yes or no answer for one file path.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using KioskClientService.API.App;
using KioskClientService.API.Services.Campaigns;
using KioskClientService.API.Services.ProxyApi;

namespace KioskClientService.API.Services.Assets
{
    /// <summary>
    /// Cache download and refreshing.
    /// </summary>
    public interface IAssetsService
    {
        Task<ApiBaseResponse> Refresh(IEnumerable<StartScreenDetails> startScreens);
        bool IsNotAValidAlreadyDownloadedAsset(string file);
        void BuildLocalPaths(IEnumerable<Asset> assets);
    }
}
