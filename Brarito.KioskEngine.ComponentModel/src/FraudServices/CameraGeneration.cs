namespace Brarito.KioskEngine.ComponentModel.FraudServices
{
    /// <summary>
    /// The HAL's camera generation and barcode decoder as the engine reads them (IHardwareState); the values are
    /// those of the HAL's own CameraGeneration and BarcodeServices.
    /// </summary>
    public enum CameraGeneration
    {
        None,
        Vidcap,
        DirectShow
    }

    public enum BarcodeServices
    {
        None,
        DataMatrix
    }
}
