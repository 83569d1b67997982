/*
 * Holds the SubscriptionId values that the constructor helper switches on to select an offer's
 * hard-coded fields.
 */
namespace Brarito.Rental.Services.KioskProduct
{
    public class BraritoPlusSubscriptionProductConstants
    {
        public class ProductNames
        {
            public const string BraritoPlusOffer1 = "RBPLUS_OFFER_1";
            public const string BraritoPlusOffer2 = "RBPLUS_OFFER_2";
        }
    }
}
