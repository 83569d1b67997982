/*
 * The kinds of analytics session; the default value 0 is Unknown.
 */
namespace Brarito.KioskEngine.ComponentModel
{
    public enum AnalyticsSessionType
    {
        Unknown,
        Rental,
        RentalSessionReturnVisit,
        Return,
        Browse,
        Search,
        PersonalizedOffers
    }
}
