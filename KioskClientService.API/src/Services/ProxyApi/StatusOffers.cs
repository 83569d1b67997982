/*
 * Two classes hold the same status strings, Active and Completed: one for offers and one for kiosk
 * client offers.
 */
namespace KioskClientService.API.Services.ProxyApi
{
    public static class OfferStatus
    {
        public const string Active = "Active";
        public const string Completed = "Completed";
    }

    public static class KioskClientOfferStatus
    {
        public const string Active = "Active";
        public const string Completed = "Completed";
    }
}
