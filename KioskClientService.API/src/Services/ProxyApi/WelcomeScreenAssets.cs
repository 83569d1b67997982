/*
 * Models the proxy's welcome screen asset reply, a list of metadata records that the service
 * stores in its persistent cache and then uses to download each file and reconcile the local
 * folder.
 */
using KioskClientService.API.App;
using System;
using System.Collections.Generic;

namespace KioskClientService.API.Services.ProxyApi
{
    public class WelcomeScreenAssetsModels
    {
    }

    public class GetWelcomeScreenAssetsResponse : ApiBaseResponse
    {
        /// <summary>
        /// Gives a short text with only the asset count in place of the list, and counts a null
        /// list as zero.
        /// </summary>
        public object Scrub()
        {
            return $"Returning {WelcomeScreenAssets?.Count ?? 0} WelcomeScreenAssets";
        }

        public List<WelcomeScreenAssetInfo> WelcomeScreenAssets { get; set; } = new List<WelcomeScreenAssetInfo>();
    }

    public class WelcomeScreenAssetInfo
    {
        public string Name { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public int? Order { get; set; }
        public int? ProductGroupId { get; set; }
        public string FileType { get; set; }
        public string Filename { get; set; }
        public long Size { get; set; }
        public DateTime LastUpdateUtc { get; set; }
        public string PresignedUrl { get; set; }
    }
}
