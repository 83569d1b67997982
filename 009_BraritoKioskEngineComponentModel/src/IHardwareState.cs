namespace Brarito.KioskEngine.ComponentModel
{
    /// <summary>
    /// The kiosk hardware as last read from the HAL.
    /// </summary>
    public interface IHardwareState
    {
        int CurrentCameraGeneration { get; }
        int BarcodeDecoder { get; }
        HardwareServices.AirExchangerStatus ExchangerStatus { get; }
        string AirExchangerFanStatus { get; }
        int MaxDeck { get; }
        int MaxSlot { get; }
        bool VMZConfigured { get; }
        int BufferSlot { get; }
        int? QlmDeckAsNumber { get; }
        string QlmDeckAsString { get; }
        string MerchandizeType { get; }
    }
}
