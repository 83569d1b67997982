/*
 * Fetches the current KioskConfiguration and the kiosk-session KioskConfiguration, each from the
 * client service base URL passed in.
 */
namespace Brarito.Rental.Model.KioskClientService.Configuration
{
    public interface IKioskClientServiceConfiguration
    {
        KioskConfiguration GetCurrentKioskConfiguration(string kioskClientServiceBaseUrl);

        KioskConfiguration GetKioskSessionKioskConfiguration(string kioskClientServiceBaseUrl);
    }
}
