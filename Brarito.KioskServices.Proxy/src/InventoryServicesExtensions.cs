using Brarito.Core;
using Brarito.KioskServices.Proxy.ComponentModel;

namespace Brarito.KioskServices.Proxy
{
    /// <summary>
    /// Provides extension methods for the ServiceLocator and other services
    /// </summary>
    public static class InventoryServicesExtensions
    {
        /// <summary>
        /// Adds the InventoryServices to the service layer
        /// </summary>
        /// <param name="locator">The service locator</param>
        public static void AddInventoryServices(this ServiceLocator locator)
        {
            // A new proxy is created on every call, so calling this again registers another
            // instance for the same interface.
            locator.AddService(typeof(IInventoryServices), new InventoryServicesProxy());
        }
    }
}
