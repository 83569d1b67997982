/*
 * Holds string constants for two fraud operations, barcode tracking and disc image upload: a
 * message name and two API routes each.
 */
namespace Brarito.FraudServices.Proxy.ComponentModel
{
    public class Constants
    {
        public class Messages
        {
            public const string BarcodeTracking = "BarcodeTracking";
            public const string UploadDiscImage = "UploadDiscImage";
        }

        public class ApiUrls
        {
            public const string BarcodeTracking = "api/Fraud/addbarcodetracking";
            /// <summary>
            /// A second route for the same operation, under the frauddata path instead of Fraud.
            /// </summary>
            public const string AwsBarcodeTracking = "api/frauddata/BarcodeTracking";

            public const string UploadDiscImage = "api/Fraud/discimage";
            public const string AwsUploadDiscImage = "api/frauddata/DiscImage";
        }
    }
}
