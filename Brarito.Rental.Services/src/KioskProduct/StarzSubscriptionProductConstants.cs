/*
 * Subscription ids that the offer detail screen matches to choose a layout: offers 1–3 use a
 * single column and offer 4 uses two columns.
 */
namespace Brarito.Rental.Services.KioskProduct
{
    public static class StarzSubscriptionProductConstants
    {
        public class ProductNames
        {
            public const string StarzOffer1 = "STARZ_OFFER_1";
            public const string StarzOffer2 = "STARZ_OFFER_2";
            public const string StarzOffer3 = "STARZ_OFFER_3";
            public const string StarzOffer4 = "STARZ_OFFER_4";
        }
    }
}
