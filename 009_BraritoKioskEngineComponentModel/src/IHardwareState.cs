namespace Brarito.KioskEngine.ComponentModel
{
    /// <summary>
    /// The kiosk hardware as last read from the HAL.
    /// </summary>
    public interface IHardwareState
    {
        int CurrentCameraGeneration { get; }
        int BarcodeDecoder { get; }
    }
}
