/*
 * Settings category adding one flag, EnableAssetsSync, to BaseCategorySetting's members.
 */
namespace KioskClientService.API.Services.Configuration
{
    public class MarketingWelcomeScreen : BaseCategorySetting
    {
        public bool EnableAssetsSync { get; set; }
    }
}
