/*
 * Gift card registration state. None is the default value 0.
 */
namespace KioskClientService.API.Services.Transaction
{
    public enum GiftCardStatus
    {
        None = 0,
        Unregistered = 1,
        Registered = 2,
    }
}
