/*
 * Connects the hardware service to the kiosk kernel's extension lifecycle. The constructor
 * captures the proxy hardware service singleton. Load initializes that service and the hardware
 * alert manager, then registers and initializes the two sync processors, then adds preference
 * pages. Reset resets the proxy and registers the kernel functions. CanSwitch blocks a bundle
 * switch whenever the hardware service reports it cannot switch. The other lifecycle members only
 * log or do nothing.
 */
using Brarito.HardwareServices.Kernel;
using Brarito.HardwareServices.Proxy;
using Brarito.HardwareServices.Proxy.ComponentModel;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Core;

namespace Brarito.HardwareServices.KernelExtension
{
    public class HardwareServicesHost: IKernelExtensionHost
    {
        #region Fields

        /// <summary>
        /// Proxy singleton captured once at construction; CanSwitch, Load and the IsTest check go
        /// through it.
        /// </summary>
        private readonly IHardwareService _hardwareService;

        #endregion

        #region Ctor

        public HardwareServicesHost()
        {
            _hardwareService = Proxy.HardwareService.Instance;
        }

        #endregion

        #region IKernelExtensionHost Implementation

        public void Dispose() { }

        /// <summary>
        /// The errors list is always created, even on success. The result is logged either way, and
        /// a false result adds exactly one E246 error before returning false.
        /// </summary>
        public bool CanSwitch(out ErrorList errors)
        {
            errors = new ErrorList();
            bool returnCheck = _hardwareService.CanSwitch();
            LogHelper.Instance.Log("HardwareService CanSwitch: {0}", returnCheck);
            if (!returnCheck)
            {
                errors.Add(Error.NewError("E246", "Bundle Switch Error",
                    "Can not switch bundles while a return is running, try again after the return has finished."));
                return false;
            }
            return true;
        }

        public ErrorList PreLoad()
        {
            ErrorList list = new ErrorList();
            return list;
        }

        public ErrorList Load()
        {
            LogHelper.Instance.Log("Hardware Services Kernel Extension Load:");
            ErrorList list = new ErrorList();
            // initialize the hardware service
            list.AddRange( _hardwareService.Initialize() ); // get the errors from the initialize
            // Errors from the hardware service's Initialize are collected but do not stop Load;
            // every following step still runs and the errors go back to the caller.
            HardwareAlertManagerService.Instance.Initialize();
            // Each processor is registered under its interface and then initialized, using the
            // same singleton instance for both steps.
            ServiceLocator.Instance.AddService(typeof(ISyncUnknownProcessor), SyncUnknownProcessor.Instance);
            ServiceLocator.Instance.AddService(typeof(ISyncEmptiesProcessor), SyncEmptiesProcessor.Instance);
            SyncUnknownProcessor.Instance.Initialize();
            SyncEmptiesProcessor.Instance.Initialize();
            IPreferenceService service = ServiceLocator.Instance.GetService<IPreferenceService>();
            // Without a registered preference service no pages are added, but Load still completes
            // and returns the collected errors.
            if (service != null)
            {
                // add a preference page
                service.AddPreferencePage("HardwareServices_General", "Local Services\\Hardware Services",
                    "Hardware Services/General", PreferencePageTarget.User, new GeneralPreferencePage());
                service.AddPreferencePage("HardwareServices_CardReader", "Local Services\\Hardware Services",
                    "Hardware Services/Credit Card Reader", PreferencePageTarget.User, new CardReaderPage());
                
                service.AddPreferencePage("HardwareServices_DeviceServiceGeneral", "Local Services\\Hardware Services",
                    "Device Service/General", PreferencePageTarget.User, new DeviceServiceGeneralPage());
                service.AddPreferencePage("HardwareServices_DeviceService", "Local Services\\Hardware Services",
                    "Device Service/Device Service", PreferencePageTarget.User, new DeviceServicePage());
                service.AddPreferencePage("HardwareServices_DeviceServiceSimulator", "Local Services\\Hardware Services",
                    "Device Service/Device Service Simulator", PreferencePageTarget.User, new DeviceServiceSimulatorPage());

                // The Return, Vend, Statistics and Hardware State pages are added only when the
                // hardware service reports IsTest.
                if (_hardwareService.IsTest())
                {
                    service.AddPreferencePage("HardwareServices_Return", "Local Services\\Hardware Services",
                        "Hardware Services/Return", PreferencePageTarget.User, new ReturnPreferencePage());
                    service.AddPreferencePage("HardwareServices_Vend", "Local Services\\Hardware Services",
                        "Hardware Services/Vend", PreferencePageTarget.User, new VendPreferencePage());
                    service.AddPreferencePage("HardwareServices_Statistics", "Local Services\\Hardware Services",
                        "Hardware Services/Statistics", PreferencePageTarget.User, new StatisticsPreferencePage());

                    service.AddPreferencePage("HardwareServices_State", "Local Services\\Hardware Services",
                        "Hardware Services/Hardware State", PreferencePageTarget.User, new HardwareStatePage());
                }

                
            }
            LogHelper.Instance.Log("...Loaded.");
            return list;
        }

        public ErrorList Reset()
        {
            LogHelper.Instance.Log("Hardware Services Kernel Extension Reset:");
            ErrorList list = new ErrorList();
            // Calls the proxy singleton directly rather than through the field. Reset always
            // returns an empty list.
            Proxy.HardwareService.Instance.Reset();
            IKernelFunctionRegistryService service = ServiceLocator.Instance.GetService<IKernelFunctionRegistryService>();
            if (service != null)
            {
                // Registers the kernel functions found in the assembly that contains
                // HardwareFunctions, under the name "Hardware Services". This is skipped when no
                // registry service is available.
                service.RegisterKernelFunctions(typeof(HardwareFunctions).Assembly, "Hardware Services");
            }

            return list;
        }

        public ErrorList Activate()
        {
            LogHelper.Instance.Log("Hardware Services Kernel Extension Activate:");
            return new ErrorList();
        }

        public ErrorList Deactivate()
        {
            LogHelper.Instance.Log("Hardware Services Kernel Extension Deactivate:");
            return new ErrorList();
        }

        /// <summary>
        /// Only a fixed message is logged; the exception itself is not recorded.
        /// </summary>
        public void HandleHostCrash(System.Exception e)
        {
            LogHelper.Instance.Log("Hardware Services Kernel Extension Host Crash.");
        }

        public void RegisterCommunicationActivity(System.Action<object, System.EventArgs> action) { }

        public IKernelExtension Extension { get; set; }

        #endregion
    }
}
