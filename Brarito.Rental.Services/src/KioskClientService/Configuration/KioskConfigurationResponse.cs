/*
 * Response shape for both configuration requests, wrapping the returned kiosk configuration.
 */
using Brarito.Rental.Model.KioskClientService.Configuration;
using Brarito.Rental.Services.App;

namespace Brarito.Rental.Services.KioskClientService.Configuration
{
  public class KioskConfigurationResponse : ApiBaseResponse
  {
    public KioskConfiguration Kioskconfiguration { get; set; }
  }
}
