/*
 * Carries one disc image upload. UploadDiscImageService fills it, with the image as a Base64
 * string, and enqueues it as an "UploadDiscImage" message.
 */
using System.Collections.Generic;

namespace Brarito.FraudServices.Proxy
{
    public class UploadDiscImageRequest
    {
        public int KioskId { get; set; }
        public string Barcode { get; set; }
        public byte ImageType { get; set; }
        public long? TransactionId { get; set; }
        public Dictionary<string, string> PropertyBag { get; set; }
        public bool? SupportsCameraFraudScan { get; set; }
        public string Image { get; set; }
    }
}
