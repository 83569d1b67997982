/*
 * Registers a new MarketingServices instance with the service locator under the IMarketingServices
 * service type.
 */
using Brarito.Core;
using Brarito.Rental.Model.Personalization;

namespace Brarito.KioskServices.Proxy
{
  public static class MarketingServicesExtensions
  {
    public static void AddMarketingServices(this ServiceLocator locator)
    {
      locator.AddService(typeof (IMarketingServices), new MarketingServices());
    }
  }
}
