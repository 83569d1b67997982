namespace Brarito.HAL.Component.Model
{
    /// <summary>
    /// The camera plug-in generation the HAL drives: 004's Vidcap plug-in or 021's DirectShow frame plug-in.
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

    public enum AirExchangerStatus
    {
        NotConfigured,
        Configured
    }

    public enum ExchangerFanStatus
    {
        Unknown,
        NotConfigured,
        On,
        Off
    }
}
