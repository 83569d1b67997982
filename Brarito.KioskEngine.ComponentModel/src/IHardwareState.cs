namespace Brarito.KioskEngine.ComponentModel
{
    /// <summary>
    /// The kiosk hardware as last read from the HAL.
    /// </summary>
    public interface IHardwareState
    {
        /// <summary>
        /// Whether the state has been read from the HAL; Initialize reads it, Refresh reads it again.
        /// </summary>
        bool IsInitialized { get; }
        void Initialize();
        void Refresh();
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
