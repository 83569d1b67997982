/*
 * Response carrying a QR code image as a base64 string, whose Scrub avoids emitting the image
 * itself.
 */
using Newtonsoft.Json;
using KioskClientService.API.App;
using Serilog;

namespace KioskClientService.API.Services.Utilities
{
    public class GetQRCodeResponse : BaseResponse, IMessageScrub
    {
        public GetQRCodeResponse() : base(200)
        {
            Success = true;
        }

        public string QRCodeBitmapBase64String { get; set; }

        public override object Scrub()
        {
            // When image data is present, the output keeps only status fields and the string's
            // length, e.g. a 4,000 character string appears only as that number. Without image
            // data, the full JSON is returned.
            if (!string.IsNullOrEmpty(QRCodeBitmapBase64String))
            {
                return new
                {
                    Success,
                    HostName,
                    StatusCode,
                    ResponseTime,
                    Message =
                        $"QR Code data with length of {QRCodeBitmapBase64String?.Length ?? 0}"
                }.ToJsonIndented();
            }

            return this.ToJsonIndented();
        }
    }
}
