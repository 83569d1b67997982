/*
 * Carries the kiosk id and the display areas that AssetService.Cache passes to the Vistar
 * GetAssets call.
 */
using KioskClientService.API.Vistar;
using System.Collections.Generic;

namespace KioskClientService.API.Services.Ads
{
    public class GetAssetsRequest
    {
        public GetAssetsRequest(long kioskId, List<VistarDisplayArea> displayAreas)
        {
            KioskId = kioskId;
            DisplayAreas = displayAreas;
        }

        public long KioskId { get; set; }
        public List<VistarDisplayArea> DisplayAreas { get; set; }
    }
}
