/*
 * Analytics reply holding a Kinesis response object, with status 200 set by the constructor; Scrub
 * returns its ToJson form.
 */
using KioskClientService.API.App;
using Newtonsoft.Json;

namespace KioskClientService.API.Services.Analytics
{
    public class AnalyticsResponse : BaseResponse, IMessageScrub
    {
        public object KinesisResponse { get; set; }

        public AnalyticsResponse() : base(200)
        {
        }

        public override object Scrub()
        {
            return this.ToJson();
        }
    }
}
