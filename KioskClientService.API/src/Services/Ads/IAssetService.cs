using System.Collections.Generic;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.Ads
{
    /// <summary>
    /// Manages filepath, download, cache of assets returned from various service endpoints
    /// </summary>
    public interface IAssetService
    {
        /// <summary>
        /// Refresh the assets.
        /// </summary>
        /// <returns></returns>
        Task<CacheResponse> Cache();

        /// <summary>
        /// Looks up a single asset by its id.
        /// </summary>
        Asset GetAsset(string assetId);

        /// <summary>
        /// Gives the local path of the asset's creative file.
        /// </summary>
        string GetAssetCreativeFilePath(BaseAsset asset);

        /// <summary>
        /// Calls Download and if successful, adds the BaseAsset to the CachedAssets dictionary. 
        /// </summary>
        /// <param name="asset"></param>
        Task<bool> DownloadAsset(BaseAsset asset);

        /// <summary>
        /// Removes unused media files from the asset manager.
        /// </summary>
        /// <param name="currentAssets"></param>
        void PurgeOldAssets(List<BaseAsset> currentAssets);

        /// <summary>
        /// Downloads in assets, verify the MD5, and purge from cache.
        /// </summary>
        /// <param name="list"></param>
        Task<bool> ManageAssets(List<BaseAsset> list);
    }
}
