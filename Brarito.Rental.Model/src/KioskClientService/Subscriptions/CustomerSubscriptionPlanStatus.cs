namespace Brarito.Rental.Model.KioskClientService.Subscriptions
{
    /// <summary>
    /// The status of a customer's subscription plan, by the names the kiosk client service uses.
    /// </summary>
    public enum CustomerSubscriptionPlanStatus
    {
        Active,
        Canceled
    }
}
