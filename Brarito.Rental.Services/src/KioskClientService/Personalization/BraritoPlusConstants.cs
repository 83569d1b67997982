/*
 * Numeric benefit ids: extended return time is 1, free night 2, extra-night points 3.
 */
namespace Brarito.Rental.Services.KioskClientService.Personalization
{
    public static class BraritoPlusConstants
    {
        public const int ExtendedReturnTimeBenefitId = 1;
        public const int FreeNightRentalBenefitId = 2;
        public const int EarnPointsFor1ExtraNightBenefitId = 3;
    }
}
