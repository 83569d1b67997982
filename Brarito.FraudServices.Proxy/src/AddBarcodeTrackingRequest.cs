using System.Collections.Generic;

namespace Brarito.FraudServices.Proxy
{
    /// <summary>
    /// Message to record details of barcode scans.
    /// </summary>
    public class AddBarcodeTrackingRequest
    {
        /// <summary>
        /// Gets and sets the Brarito kiosk number.
        /// </summary>
        public int KioskId { get; set; }

        /// <summary>
        /// Gets and sets the version of KioskEngine.
        /// </summary>
        public string EngineVersion { get; set; }

        /// <summary>
        /// HardwareAbstractionLayer version.
        /// </summary>
        public string HalVersion { get; set; }

        /// <summary>
        /// Gets and sets a list of barcode scans to record.
        /// </summary>
        public List<AddBarcodeTracking> BarcodeTrackingList { get; set; }
    }
}
