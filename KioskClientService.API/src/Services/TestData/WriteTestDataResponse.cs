/*
 * Write result that starts as a success; the service adds error codes and marks it failed when the
 * write cannot go ahead.
 */
using KioskClientService.API.App;

namespace KioskClientService.API.Services.TestData
{
    public class WriteTestDataResponse: BaseResponse
    {
        public WriteTestDataResponse(): base(200)
        {
            Success = true;
        }
    }
}
