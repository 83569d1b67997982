/*
 * Registers one new AuthenticationServices instance with the service locator as the
 * IAuthenticationServices implementation.
 */
using Brarito.Core;

namespace Brarito.KioskServices.Proxy
{
  public static class AuthenticationServicesExtensions
  {
    public static void AddAuthenticationServices(this ServiceLocator locator)
    {
      locator.AddService(typeof (ComponentModel.IAuthenticationServices), new AuthenticationServices());
    }
  }
}
