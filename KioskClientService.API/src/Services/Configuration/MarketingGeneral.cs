/*
 * Settings category adding one flag, EnableVistarAds, to BaseCategorySetting's members.
 */
namespace KioskClientService.API.Services.Configuration
{
    public class MarketingGeneral : BaseCategorySetting
    {
        public bool EnableVistarAds { get; set; }
    }
}
