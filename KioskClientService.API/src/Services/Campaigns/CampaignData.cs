using System;
using System.Collections.Generic;
using KioskClientService.API.Services.App;
using KioskClientService.API.Services.ProxyApi;

namespace KioskClientService.API.Services.Campaigns
{
    /// <summary>
    /// The campaigns kept on disk, with the time of the last sync sent back to the proxy.
    /// </summary>
    public class CampaignData : IPersistentData
    {
        public DateTime? LastSyncTime { get; set; }
        public List<InCartDetails> InCarts { get; set; } = new List<InCartDetails>();
        public List<StartScreenDetails> StartScreens { get; set; } = new List<StartScreenDetails>();
    }
}
