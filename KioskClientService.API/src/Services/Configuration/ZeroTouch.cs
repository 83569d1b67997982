/*
 * Settings category adding two flags, ZeroTouchEnabled and ZeroTouchVasEnabled, to
 * BaseCategorySetting.
 */
namespace KioskClientService.API.Services.Configuration
{
    public class ZeroTouch : BaseCategorySetting
    {
        public bool ZeroTouchEnabled { get; set; }
        public bool ZeroTouchVasEnabled { get; set; }
    }
}
