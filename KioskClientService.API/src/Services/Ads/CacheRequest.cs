/*
 * Request type whose Scrub returns the request serialized with ToJsonIndented.
 */
using KioskClientService.API.App;
using Newtonsoft.Json;

namespace KioskClientService.API.Services.Ads
{
    public class CacheRequest : BaseRequest, IMessageScrub
    {
        public object Scrub()
        {
            return this.ToJsonIndented();
        }
    }
}
