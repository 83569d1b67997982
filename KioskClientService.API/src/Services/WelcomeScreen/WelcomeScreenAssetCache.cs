/*
 * Persisted cache record holding the proxy's asset metadata, the LatestChange sent back on the
 * next fetch, and SyncComplete, which is set once the local files match the list.
 */
using KioskClientService.API.Services.App;
using KioskClientService.API.Services.ProxyApi;
using System;
using System.Collections.Generic;

namespace KioskClientService.API.Services.WelcomeScreen
{
    public class WelcomeScreenAssetCache : IPersistentData
    {
        public DateTime LatestChange { get; set; }
        public bool SyncComplete { get; set; }
        public List<WelcomeScreenAssetInfo> WelcomeScreenAssets { get; set; } = new List<WelcomeScreenAssetInfo>();
    }
}
