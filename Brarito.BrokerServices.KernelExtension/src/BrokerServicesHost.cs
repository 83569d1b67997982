#region Using Directives


using System;
using System.Diagnostics;
using Brarito.BrokerServices.Proxy;
using Brarito.BrokerServices.Proxy.ComponentModel;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;




#endregion

namespace Brarito.BrokerServices.KernelExtension
{
    /// <summary>
    /// Kernel extension host that registers the reservation service, its preference page and its
    /// kernel functions, and vetoes bundle switches while the proxy is busy.
    /// </summary>
    public class BrokerServicesHost : IKernelExtensionHost
    {
        public IKernelExtension Extension { get; set; }
        public void Dispose()
        {
        }
        ///<summary>
        /// Determines whether the Kernel can switch
        ///</summary>
        public bool CanSwitch(out ErrorList errors)
        {
            // The out parameter is always assigned and stays empty when switching is allowed.
            errors = new ErrorList();
            // A false result makes the kernel refuse the bundle switch, and the error added below
            // gives staff the reason.
            var result = ReservationServicesProxy.Instance.CanSwitch();
            LogHelper.Instance.Log("BrokerService CanSwitch: {0}", result);
            if (!result)
            {
                errors.Add(Error.NewError("BSH666", "Bundle Switch Error", "Can not switch while reservation service is performing work."));
                return false;
            }
            return true;
        }
        /// <summary>
        ///     Kernel extension work to do prior to loading
        /// </summary>
        public ErrorList PreLoad()
        {
            return new ErrorList();
        }
        /// <summary>
        ///     Kernel extension work to do on loading 
        /// </summary>
        public ErrorList Load()
        {
            // Load never adds errors, so it always returns an empty list.
            var result = new ErrorList();
            LogHelper.Instance.Log("Broker Services Kernel Extension Load:");

            // Register the Service.
            ServiceLocator.Instance.AddService(typeof(IReservationServices), ReservationServicesProxy.Instance);

            // Register the preference page.
            var preferenceService = ServiceLocator.Instance.GetService<IPreferenceService>();
            // When no preference service is available, the page is skipped and Load still
            // succeeds.
            preferenceService?.AddPreferencePage("BrokerServices_General", "Remote Services\\Reservation Services", "Broker Reservation Services/General", PreferencePageTarget.AllDevices, new GeneralPreferencePage());

            LogHelper.Instance.Log("...Loaded.");
            return result;
        }
        /// <summary>
        ///     Kernel extension work to do on reset
        /// </summary>
        public ErrorList Reset()
        {
            var result = new ErrorList();
            LogHelper.Instance.Log("Broker Services Kernel Extension Reset:");
            
            // Register the kernel functions provided by this extension.
            var registry = ServiceLocator.Instance.GetService<IKernelFunctionRegistryService>();
            // Functions are registered only when the registry service exists. The proxy reset
            // below runs either way.
            if (registry != null)
            {
                LogHelper.Instance.Log("...Register Broker Services kernel functions.");
                // The assembly holding Kernel.KernelRegistrationObject is passed with the label
                // "Broker Services".
                registry.RegisterKernelFunctions(typeof(Kernel.KernelRegistrationObject).Assembly, "Broker Services");
            }

            LogHelper.Instance.Log("...Reset Reservation Services Proxy.");
            // Runs on every Reset, after any function registration.
            ReservationServicesProxy.Instance.Reset();

            return result;
        }
        /// <summary>
        ///     Kernel extension work to do on activation
        /// </summary>
        public ErrorList Activate()
        {
            // Activate only logs and always returns an empty list.
            var result = new ErrorList();
            LogHelper.Instance.Log("Broker Services Kernel Extension Activate:");
            LogHelper.Instance.Log("...Activated.");

            return result;
        }
        /// <summary>
        ///     Kernel extension work to do on deactivation
        /// </summary>
        public ErrorList Deactivate()
        {
            // Deactivate only logs and always returns an empty list.
            var result = new ErrorList();
            LogHelper.Instance.Log("Broker Services Kernel Extension Deactivate:");
            LogHelper.Instance.Log("...Deactivated.");

            return result;
        }
        /// <summary>
		///     Handle an extension crash
		/// </summary>
		public void HandleHostCrash(Exception e)
        {
            LogHelper.Instance.Log("Broker Services Kernel Extension Host Crash.");
        }
        /// <summary>
        ///     Call back when communication is initiated 
        /// </summary>
        public void RegisterCommunicationActivity(Action<object, EventArgs> action) { }
    }
}
