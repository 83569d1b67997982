/*
 * Line item groups numbered 1 to 3. The value 0 has no name.
 */
namespace KioskClientService.API.Services.Transaction
{
    public enum LineItemGroupType
    {
        Rental = 1,
        Purchase = 2,
        Subscription = 3,
    }
}
