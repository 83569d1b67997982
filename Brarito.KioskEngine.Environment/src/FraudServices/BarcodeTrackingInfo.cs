/*
 * Holds only auto-properties with no checks or defaults of its own. A field that is never set
 * stays at its zero value: null strings, 0 counts, false for MarkedAsFraud, DateTime.MinValue for
 * ScanDateTime, and the enums' zero members.
 */
using System;
using Brarito.KioskEngine.ComponentModel.FraudServices;

namespace Brarito.KioskEngine.Environment.FraudServices
{
    /// <summary>
    /// One barcode scan as the camera reported it, for the fraud service.
    /// </summary>
    public class BarcodeTrackingInfo : IBarcodeTrackingInfo
    {
        public string KioskId { get; set; }
        public string Barcode { get; set; }
        public int BarcodesRead { get; set; }
        public int SecureBarcodesRead { get; set; }
        public DateTime ScanDateTime { get; set; }
        public CameraGeneration CameraType { get; set; }
        public BarcodeServices DecoderUsed { get; set; }
        public string KioskClientSoftwareVersion { get; set; }
        public string HALSoftwareVersion { get; set; }
        public bool MarkedAsFraud { get; set; }
        public int ScanAttempt { get; set; }
        public string SourceName { get; set; }
    }
}
