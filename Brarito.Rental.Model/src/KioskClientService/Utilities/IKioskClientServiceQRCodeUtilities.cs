/*
 * QR code contract: one call encodes a value into a response holding a Base64 bitmap string, and
 * another loads a WPF image from a URL.
 */
using System.Windows.Media.Imaging;

namespace Brarito.Rental.Model.KioskClientService.Utilities
{
    public interface IKioskClientServiceQRCodeUtilities
    {
        IGetQRCodeResponse GetQRCode(string valueToEncode);

        BitmapImage GetQRCodeImage(string url, bool returnDefaultOnError = false);
    }

    public interface IGetQRCodeResponse
    {
        bool Success { get; }

        string QRCodeBitmapBase64String { get; set; }
    }
}
