/*
 * Discount kinds numbered from 1. The value 0 has no name.
 */
namespace KioskClientService.API.Services.Transaction
{
    public enum DiscountType
    {
        PromotionCode = 1,
        Loyalty = 2,
        Discount = 3,
    }
}
