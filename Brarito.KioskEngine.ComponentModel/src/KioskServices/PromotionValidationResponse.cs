namespace Brarito.KioskEngine.ComponentModel.KioskServices
{
    /// <summary>
    /// The answer of a promotion code check, kept by name in the result's "response" property.
    /// </summary>
    public enum PromotionValidationResponse
    {
        Success,
        Successful,
        InvalidCode,
        Invalid,
        AlreadyUsed,
        OutOfMarket,
        OnDemand,
        MachineError,
        Error
    }
}
