namespace Brarito.HardwareServices.TestProxy.Common
{
    /// <summary>
    /// The outcome a simulated vend gives.
    /// </summary>
    public enum PreposResultType
    {
        Success,
        Failure
    }
}
