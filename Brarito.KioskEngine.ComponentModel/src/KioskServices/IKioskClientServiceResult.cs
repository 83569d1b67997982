namespace Brarito.KioskEngine.ComponentModel.KioskServices
{
    /// <summary>
    /// The outcome of a kiosk client service call: its HTTP status and, on failure, the error.
    /// </summary>
    public interface IKioskClientServiceResult
    {
        bool Success { get; }

        int StatusCode { get; }

        Error Error { get; }
    }
}
