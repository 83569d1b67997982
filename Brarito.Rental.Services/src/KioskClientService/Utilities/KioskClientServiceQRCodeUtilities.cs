/*
 * Fetches a QR code for a string from the utilities API and turns it into a WPF BitmapImage.
 * GetQRCode sends the value with a 500 timeout and returns the raw response. GetQRCodeImage calls
 * it, decodes the Base64 payload, loads it with System.Drawing, and converts it through the
 * IBitmapCacheService found via ServiceLocator. A failure anywhere on that path leaves the image
 * null, and returnDefaultOnError decides whether a packaged default image is returned instead.
 */
using System;
using System.Windows.Media.Imaging;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.KioskClientService.Utilities;

namespace Brarito.Rental.Services.KioskClientService.Utilities
{
    public class KioskClientServiceQRCodeUtilities : BaseKioskClientService, Model.KioskClientService.Utilities.IKioskClientServiceQRCodeUtilities
    {
        private const string _apiPath = "api/utilities";
        private const int _defaultTimeout = 500;

        /// <summary>
        /// Returns null when the request wrapper itself is null; the value is escaped before it is
        /// placed in the query string.
        /// </summary>
        public Model.KioskClientService.Utilities.IGetQRCodeResponse GetQRCode(string valueToEncode)
        {
            // A null valueToEncode is sent as an empty string.
            var result =
                ExecuteWebRequest<GetQRCodeResponse>(
                    new Uri($"{KioskClientServiceBaseUrl}/{_apiPath}/getqrcode?valueToEncode={Uri.EscapeDataString(valueToEncode ?? string.Empty)}"),
                    method: "GET",timeout: _defaultTimeout);
            // The log line names the method and shows the unescaped value that was encoded.
            LogResponse($"{nameof(KioskClientServiceQRCodeUtilities)}.{nameof(GetQRCode)} for value: {valueToEncode}", result);
            return result?.Response;
        }

        /// <summary>
        /// Returns null when the call fails, Success is false, the payload is empty or undecodable,
        /// or no bitmap cache service is available, unless returnDefaultOnError supplies the
        /// default image.
        /// </summary>
        public BitmapImage GetQRCodeImage(string url, bool returnDefaultOnError)
        {
            BitmapImage retval = null;

            //Get the QR code bitmap image
            IGetQRCodeResponse getQRCodeResponse = GetQRCode(url);

            //Convert the byte array to a bitmap image
            if (getQRCodeResponse is { Success: true })
            {
                // An empty or missing payload skips decoding and goes straight to the default
                // check below.
                if (!string.IsNullOrEmpty(getQRCodeResponse?.QRCodeBitmapBase64String))
                {
                    try
                    {
                        // Image.FromStream needs its stream open for as long as the image is used,
                        // so the conversion to BitmapImage must stay inside this using block.
                        using (var stream =
                               new System.IO.MemoryStream(
                                   Convert.FromBase64String(getQRCodeResponse.QRCodeBitmapBase64String)))
                        {
                            var image = System.Drawing.Image.FromStream(stream);
                            if (image != null)
                            {
                                var bitmapCacheService =
                                    ServiceLocator.Instance.GetService<IBitmapCacheService>();

                                // A null service leaves retval null, which leads to the
                                // default-image branch.
                                retval = bitmapCacheService?.ToBitmapImage(image);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Bad Base64 or unreadable image data is logged and swallowed here, so the
                        // method never throws for these cases.
                        LogHelper.Instance.Log(
                            $"{nameof(GetQRCodeImage)}: Unable to convert byte array to BitmapImage.  Exception:{e}");
                    }
                }
            }

            //if null and returnDefaultOnError is true, return the default bitmap image
            if (retval is null && returnDefaultOnError)
            {
                // Loaded through a pack URI from the Brarito.Rental.UI assembly, so that assembly
                // must be present with this image as a resource.
                retval = new BitmapImage(new Uri($"pack://Application:,,,/Brarito.Rental.UI;component/Assets/Images/{"qr-code-default-brarito.png"}"));
            }
            
            return retval;
        }
    }
}
