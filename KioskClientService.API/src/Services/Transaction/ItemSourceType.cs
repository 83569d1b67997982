/*
 * Source of a cart item. Reservation is 0, the default.
 */
namespace KioskClientService.API.Services.Transaction
{
    public enum ItemSourceType
    {
        Reservation = 0,
        Recommendation = 1,
        Wishlist = 2,
        Browse = 3,
        BlurayUpsell = 4,
        _4kUpsell = 5,
    }
}
