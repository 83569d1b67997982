/*
 * Wraps a kiosk client login result as a successful 200 proxy response; its Scrub override returns
 * the whole object as indented JSON.
 */
using KioskClientService.API.App;
using Newtonsoft.Json;

namespace KioskClientService.API.Services.ProxyApi
{
    public class PersonalizationKioskClientLoginResponse : BaseResponse, IMessageScrub
    {
        public PersonalizationKioskClientLoginResponse() : base(200)
        {
            Success = true;
        }

        public KioskClientLoginResponse LoginResponse { get; set; }

        public override object Scrub()
        {
            return this.ToJsonIndented();
        }
    }
}
