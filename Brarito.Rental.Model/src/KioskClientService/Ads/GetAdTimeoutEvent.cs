using System;
using Brarito.Rental.Model.Ads;

namespace Brarito.Rental.Model.KioskClientService.Ads
{
    /// <summary>
    /// The body of the kiosk client service's analytics getadtimeoutevent: where an ad request
    /// timed out, and the timeout that was used.
    /// </summary>
    public class GetAdTimeoutEvent
    {
        public GetAdTimeoutEvent(AdLocation adLocation, int timeoutSetting)
        {
            CreatedOn = DateTime.Now;
            AdLocation = adLocation;
            TimeoutSetting = timeoutSetting;
        }

        public DateTime CreatedOn { get; set; }
        public AdLocation AdLocation { get; set; }
        public int TimeoutSetting { get; set; }
    }
}
