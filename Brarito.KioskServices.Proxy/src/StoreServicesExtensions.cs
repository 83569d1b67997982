/*
 * Registers a new StoreServices instance with the locator as its IStoreServices implementation.
 */
using Brarito.Core;
using Brarito.KioskServices.Proxy.ComponentModel;

namespace Brarito.KioskServices.Proxy
{
    public static class StoreServicesExtensions
    {
        public static void AddStoreServices(this ServiceLocator locator)
        {
            locator.AddService(typeof(IStoreServices), new StoreServices());
        }
    }
}
