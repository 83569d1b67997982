namespace Brarito.FraudServices.Proxy
{
    /// <summary>
    /// Message to add a detail line of barcode tracking data.
    /// </summary>
    public class AddBarcodeTracking
    {
        /// <summary>
        /// Name of the source of the detail data. This should be the identifier
        /// for the agent that is logging the data.
        /// </summary>
        public string SourceName { get; set; }

        /// <summary>
        /// Total number of barcodes read.
        /// </summary>
        public int BarcodesRead { get; set; }

        /// <summary>
        /// Total number of secure barcodes read.
        /// </summary>
        public int SecureBarcodesRead { get; set; }

        /// <summary>
        /// Barcode that was scanned.
        /// </summary>
        public string Barcode { get; set; }

        /// <summary>
        /// Type of camera on the Kiosk.
        /// </summary>
        public int CameraType { get; set; }

        /// <summary>
        /// Date and time the barcode was scanned.
        /// </summary>
        public string ScanDateTime { get; set; }

        /// <summary>
        /// Kiosk decoder.
        /// </summary>
        public int DecoderUsed { get; set; }

        /// <summary>
        /// Gets and sets whether the last barcode scan was marked as fraud or not.
        /// </summary>
        public bool MarkedAsFraud { get; set; }

        /// <summary>
        /// Gets and sets the scan attempt number.
        /// </summary>
        public int ScanAttempt { get; set; }
    }
}
