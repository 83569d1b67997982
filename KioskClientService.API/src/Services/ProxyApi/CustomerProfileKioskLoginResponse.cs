/*
 * Wraps the proxy service's kiosk login reply as a successful response with status 200. Scrub
 * copies the object through JSON, has the copy scrub its nested Response, and returns the copy as
 * indented text.
 */
using KioskClientService.API.App;
using Newtonsoft.Json;
using System;

namespace KioskClientService.API.Services.ProxyApi
{

    public class CustomerProfileKioskLoginResponse : BaseResponse, IMessageScrub
    {
        public CustomerProfileKioskLoginResponse() : base(200) => Success = true;

        public Guid MessageId { get; set; }
        public KioskLoginResponse Response { get; set; }

        public override object Scrub()
        {
            try
            {
                // The JSON round trip yields a new instance, so scrubbing never touches this
                // response's own data.
                CustomerProfileKioskLoginResponse obj = JsonConvert.DeserializeObject<CustomerProfileKioskLoginResponse>(this.ToJson());
                obj?.ScrubData();
                return obj?.ToJsonIndented();
            }
            catch (Exception ex)
            {
                // A failed copy is returned as text instead of being thrown.
                return $"Exception in CustomerProfileKioskLoginResponse.Scrub: {ex}";
            }
        }

        public override void ScrubData()
        {
            // A reply without a body leaves nothing to scrub.
            Response?.ScrubData();
        }
    }
}
