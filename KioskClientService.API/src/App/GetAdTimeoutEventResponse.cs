/*
 * Fixed successful response with status 200 whose logged form is compact JSON rather than indented
 * JSON.
 */
namespace KioskClientService.API.App
{
    public class GetAdTimeoutEventResponse :BaseResponse, IMessageScrub
    {
        public GetAdTimeoutEventResponse(): base(200)
        {
            this.Success = true;
        }

        public override object Scrub()
        {
            return this.ToJson();
        }
    }
}
