namespace Brarito.KioskEngine.ComponentModel.FraudServices
{
    /// <summary>
    /// One barcode scan record for the fraud service. Its users only pass it on, cache and
    /// serialize it whole, so the record's fields live on the implementing class.
    /// </summary>
    public interface IBarcodeTrackingInfo
    {
    }
}
