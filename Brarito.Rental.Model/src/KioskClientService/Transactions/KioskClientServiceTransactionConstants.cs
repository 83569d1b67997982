namespace Brarito.Rental.Model.KioskClientService.Transactions
{
    public static class KioskClientServiceTransactionConstants
    {
        public static class TestData
        {
            public static class AfterSwipeCustomerOffers
            {
                /// <summary>
                /// The customer offer the kiosk client service hands back after a card swipe while it
                /// runs on test data; stored by name.
                /// </summary>
                public enum Offers
                {
                    NoOffer,
                    RentalBasedInCartOffer,
                    PresentFracFreeMovieOnFirstVisit,
                    PresentFracFreeMovieOnSecondVisit,
                    PresentFracDiscountedDiscOnFirstVisit,
                    PresentFracDiscountedDiscOnSecondVisit,
                    PresentFreeItemPerksEquivalent,
                    PresentAmountOffPerksEquivalent,
                    PresentExtraPointsPerksEquivalent
                }
            }
        }
    }
}
