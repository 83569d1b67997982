/*
 * Builds QR code images for a value and returns them in a response object instead of throwing.
 * GetQRCodeResponseAsync logs the value, then on a thread pool task encodes it with QRCoder and
 * renders a bitmap. It saves the bitmap as PNG and stores the URL-encoded base64 of the bytes.
 * Each failure sets Success to false and adds one error from Constants: missing value, empty
 * result or exception.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using KioskClientService.API.App;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using QRCoder;
using Error = KioskClientService.API.App.Error;

namespace KioskClientService.API.Services.Utilities
{
    public class QRCodeUtilitiesService : IQRCodeUtilitiesService
    {
        private readonly ILogger<IQRCodeUtilitiesService> _logger;

        public QRCodeUtilitiesService(ILogger<IQRCodeUtilitiesService> logger)
        {
            _logger = logger;
        }


        public async Task<GetQRCodeResponse> GetQRCodeResponseAsync(string valueToEncode)
        {
            // The full input value is logged before any check.
            _logger.LogInformation($"QRCodeUtilitiesService.{nameof(GetQRCodeResponseAsync)} valueToEncode: {valueToEncode}");
            var response = new GetQRCodeResponse();
            
            // The bitmap work runs on a thread pool thread; the method awaits it and returns the
            // same response object.
            await Task.Run(() =>
            {
                try
                {
                    if (!string.IsNullOrEmpty(valueToEncode))
                    {
                        // The if block is the body of the innermost using, so generator, QR data,
                        // renderer and bitmap stay alive while the PNG is saved and are disposed
                        // afterwards. The code uses ECC level Q and 20 pixels per module.
                        using (var qrGenerator = new QRCodeGenerator())
                        using (var qrCodeData = qrGenerator?.CreateQrCode(valueToEncode, QRCodeGenerator.ECCLevel.Q))
                        using (var qrCode = new QRCode(qrCodeData))
                        using (var qrBitmap = qrCode?.GetGraphic(20))
                        if (qrBitmap != null)
                        {
                            using (var ms = new MemoryStream())
                            {
                                qrBitmap.Save(ms, ImageFormat.Png);
                                ms.Position = 0;

                                // Base64 can contain '+', '/' and '=', which UrlEncode turns into
                                // %2B, %2F and %3D, so consumers must URL-decode before base64
                                // decoding.
                                response.QRCodeBitmapBase64String =
                                    WebUtility.UrlEncode(Convert.ToBase64String(ms.ToArray()));
                            }
                        }

                        if (response.QRCodeBitmapBase64String == null || response.QRCodeBitmapBase64String.Length == 0)
                        {
                            response.Success = false;
                            response.Errors.Add(new Error {Code = Constants.Errors.ErrorGeneratingQRCodeCode,
                                Message = Constants.Errors.ErrorGeneratingQRCodeMessage});
                        }
                    }
                    else
                    {
                        response.Success = false;
                        response.Errors.Add(new Error {Code = Constants.Errors.MissingValueCode, Message = Constants.Errors.MissingValueMessage});
                    }
                }
                catch (Exception e)
                {
                    // Any exception from generation or encoding becomes error 200, with the
                    // exception message appended.
                    response.Success = false;
                    response.Errors.Add(new Error
                        {Code = Constants.Errors.ExceptionGeneratingQRCodeCode, Message = Constants.Errors.ExceptionGeneratingQRCodeMessage + " " + e.Message});
                }
            });
            

            return response;
        }
        
        /// <summary>
        /// Error codes and messages for the three failure cases.
        /// </summary>
        public class Constants
        {
            public Constants()
            {
            }

            public class Errors
            {
                public const string MissingValueCode = "100";
                public const string MissingValueMessage = "QR Code value must not be null or empty.";

                public const string ExceptionGeneratingQRCodeCode = "200";
                public const string ExceptionGeneratingQRCodeMessage = "Exception generating QR Code: ";
                
                public const string ErrorGeneratingQRCodeCode = "300";
                public const string ErrorGeneratingQRCodeMessage = "Error generating QR Code.  : ";
            }
        }
    }
}
