/*
 * Reply of the QR code endpoint. GetQRCodeImage decodes the Base64 string it carries into an
 * image.
 */
namespace Brarito.Rental.Services.KioskClientService.Utilities
{
    public class GetQRCodeResponse: Model.BaseResponse, Model.KioskClientService.Utilities.IGetQRCodeResponse
    {
        public string QRCodeBitmapBase64String { get; set; }
    }
}
