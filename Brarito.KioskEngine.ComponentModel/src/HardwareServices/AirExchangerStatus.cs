namespace Brarito.KioskEngine.ComponentModel.HardwareServices
{
    /// <summary>
    /// Whether the kiosk has an air exchanger; the values are those of the HAL's AirExchangerStatus.
    /// </summary>
    public enum AirExchangerStatus
    {
        NotConfigured,
        Configured
    }
}
