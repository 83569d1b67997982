/*
 * Kinds of opt-in item, with explicit numbers that skip 2 and jump to 99.
 */
namespace KioskClientService.API.Models
{
    public enum KioskOptIntItemType
    {
        KioskRentalTitleID = 1,
        MarketingSubscribe = 3,
        MarketingConfirm = 4,
		PlayPassOptInAtKiosk = 5,
        Non_Item_Specific = 99

    }
}
