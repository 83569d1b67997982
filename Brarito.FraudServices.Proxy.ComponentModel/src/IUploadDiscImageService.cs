/*
 * Declares a contract for uploading one disc image per call, tagged with kiosk, barcode and image
 * type, and reporting completion through a callback.
 */
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskEngine.ComponentModel.FraudServices;

namespace Brarito.FraudServices.Proxy.ComponentModel
{
    public interface IUploadDiscImageService
    {
        bool IsActive { get; set; }

        void UploadDiscImage
        (
            int kioskId,
            string barcode,
            ImageType imageType,
            long? transactionId,
            byte[] image,
            bool? hardwareSupportsIRScan,
            string cpAccountNumber,
            RemoteServiceCallback completeCallback
        );
    }

    /// <summary>
    /// The enum is byte-backed, and Reduced gets the value 1 by implicit numbering.
    /// </summary>
    public enum ImageType : byte
    {
        Full = 0,
        Reduced
    }
}
