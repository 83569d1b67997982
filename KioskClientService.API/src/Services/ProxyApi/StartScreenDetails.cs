/*
 * Start-screen campaign record. The constructor sets CampaignType to StartScreen, and Controls
 * holds the screen's controls.
 */
using KioskClientService.API.Services.Campaigns;

namespace KioskClientService.API.Services.ProxyApi
{
    public class StartScreenDetails : BaseDetails
    {
        public StartScreenDetails() { this.CampaignType = CampaignType.StartScreen; }
        public ControlList Controls { get; set; }
    }
}
