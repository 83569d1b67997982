/*
 * Registers one new StoreServices instance with the given service locator under the IStoreServices
 * type, so code that resolves that interface through the locator receives it.
 */
using System.Net.Http;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Exceptions;
using Brarito.Rental.Services.App;
using System.Net.Sockets;
using Brarito.Rental.Model.Stores;
using Brarito.Rental.Model.StoreServices;
using Brarito.Rental.Model.StoreServices.StoreExecutionWarnings;
using Brarito.Rental.Model.StoreServices.StoreTransactions;

namespace Brarito.Rental.Services.StoreServices
{
    public static class StoreServicesExtensions
    {
        /// <summary>
        /// Call this during startup, before anything asks the locator for IStoreServices.
        /// </summary>
        public static void AddStoreServices(this ServiceLocator locator)
        {
            locator.AddService(typeof(IStoreServices), new StoreServices());
        }
    }
}
