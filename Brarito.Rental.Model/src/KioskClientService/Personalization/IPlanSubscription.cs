namespace Brarito.Rental.Model.KioskClientService.Personalization
{
    /// <summary>
    /// A customer's subscription to a plan, as the kiosk client service answers it.
    /// </summary>
    public interface IPlanSubscription
    {
    }

    /// <summary>
    /// How often a plan benefit renews; Error marks a period the service sent that could not be read.
    /// </summary>
    public enum BenefitPeriod
    {
        Monthly,
        Yearly,
        Unlimited,
        Error
    }
}
