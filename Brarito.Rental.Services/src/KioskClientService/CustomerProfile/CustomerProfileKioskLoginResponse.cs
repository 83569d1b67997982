 /*
  * Produces a log-ready copy of a kiosk login response with sensitive data removed, leaving the
  * live object untouched. Scrub makes a deep copy by a JSON round-trip, scrubs the copy, and
  * returns it as indented JSON. ScrubData extends the base scrubbing to the nested Response.
  */
 namespace Brarito.Rental.Services.KioskClientService.CustomerProfile
{
    using System;
    using DeviceService.ComponentModel;
    using Model;
    using Model.KioskClientService.CustomerProfile;
    using Newtonsoft.Json;

    public class CustomerProfileKioskLoginResponse : BaseResponse, ICustomerProfileKioskLoginResponse
    {
        public Guid MessageId { get; set; }

        public KioskLoginResponse Response { get; set; }

        public new object Scrub()
        {
            try
            {
                // Scrubbing this copy keeps the caller's object intact. Any serialization failure
                // is returned as text rather than thrown.
                var copy = JsonConvert.DeserializeObject<CustomerProfileKioskLoginResponse>(JsonConvert.SerializeObject(this));
                copy?.ScrubData();
                return JsonConvert.SerializeObject(copy, Formatting.Indented);
            }
            catch (Exception ex)
            {
                return $"Exception in CustomerProfileKioskLoginResponse.Scrub: {ex}";
            }
        }

        public override void ScrubData()
        {
            base.ScrubData();
            Response?.ScrubData();
        }
    }
}
