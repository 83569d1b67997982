namespace Brarito.KioskEngine.ComponentModel
{
    public enum LineItemStatus
    {
        // A new cart item is pending: it counts in the cart's totals (SubTotalGroup) until checkout changes it.
        Pending,
        Unknown,
        UnknownStatus,
        PendingValidate,
        Processing,
        ReadyToVend,
        PreVend,
        Vending,
        Vended,
        VendComplete,
        NotVended,
        Success,
        Successful,
        Failure,
        Timeout,
        Stuck,
        Empty,
        Locked,
        Removed,
        OutOfStock,
        Unvendable,
        Unfulfilled,
        InventoryError,
        ErrorExceeded,
        TechnicalFallBack,
        ClevelandDropFail,
        DisabledByCustomer,
        Available
    }
}
