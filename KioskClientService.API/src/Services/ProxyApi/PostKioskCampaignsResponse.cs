/*
 * Result of a campaign update. A null list means no update, and an empty list means zero
 * campaigns.
 */
using System;
using System.Collections.Generic;

namespace KioskClientService.API.Services.ProxyApi
{
    public class PostKioskCampaignsResponse : KioskClientService.API.App.ApiBaseResponse
    {
        public DateTime? LastSyncTime { get; set; }
        public List<InCartDetails> InCarts { get; set; }
        public List<StartScreenDetails> StartScreens { get; set; }
        public override object Scrub()
        {
            // Logs only counts. For example, three in-carts and null start screens give "Returning
            // Incarts: 3, StartScreens: No update".
            return "Returning Incarts: " + ((this.InCarts == null) ? "No update" : this.InCarts.Count.ToString()) + ", StartScreens: " + ((this.StartScreens == null) ? "No update" : this.StartScreens.Count.ToString());
        }
    }
}
