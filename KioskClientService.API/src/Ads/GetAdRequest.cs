/*
 * A request for an ad at one AdLocation, which scrubs to indented JSON for logging.
 */
using KioskClientService.API.App;
using KioskClientService.API.Vistar;

namespace KioskClientService.API.Ads
{
    public class GetAdRequest : BaseRequest, IMessageScrub
    {
        public AdLocation AdLocation { get; set; }

        public object Scrub()
        {
            return this.ToJsonIndented();
        }
    }
}
