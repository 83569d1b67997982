/*
 * A successful 200 response that reports whether test data is switched on in configuration.
 */
using KioskClientService.API.App;

namespace KioskClientService.API.Services.TestData
{
    public class IsTestDataEnabledResponse: BaseResponse
    {
        public IsTestDataEnabledResponse(): base(200)
        {
            Success = true;
        }

        public bool IsTestDataEnabled { get; set; }
    }
}
