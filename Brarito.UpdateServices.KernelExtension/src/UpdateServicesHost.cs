/*
 * Runs the update-services kernel extension through the host lifecycle. PreLoad initializes the
 * configuration service. Load initializes the update manager proxy, adds the General and
 * Configuration preference pages, and starts a background thread that creates and starts an IPC
 * listener for engine commands. Reset registers kernel function assemblies, while Activate and
 * Deactivate only log. Each step returns its problems in an ErrorList instead of throwing, and
 * each catch adds one error with its own code from USH000 to USH003.
 */
using System;
using System.Threading;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Core;
using Brarito.UpdateServices.Kernel;
using Brarito.IPC.Framework;
using Brarito.UpdateServices.Proxy;
using Error = Brarito.KioskEngine.ComponentModel.Error;

namespace Brarito.UpdateServices.KernelExtension
{
    /// <summary>
    /// Kernel Extension UpdateService Implementation
    /// </summary>
    public class UpdateServicesHost : IKernelExtensionHost, IDisposable
    {
        #region Methods

        public void Dispose()
        {
        }

        public bool CanSwitch(out ErrorList errors)
        {
            // The list is always empty and the method always returns true, so this extension never
            // blocks a switch.
            errors = new ErrorList();
            LogHelper.Instance.Log("UpdateService CanSwitch: True");
            return true;
        }

        public ErrorList PreLoad()
        {
            ErrorList errors = new ErrorList();
            try
            {
                LogHelper.Instance.Log("Update Services Kernel Extension PreLoad:");
                LogHelper.Instance.Log("...Loaded.");
                LogHelper.Instance.Log("Initialized Update Manager Configuration Service");
                // Any errors reported by the configuration service are merged into this method's
                // result. An exception is turned into error USH000 below.
                errors.AddRange(ConfigurationService.Instance.Initialize());
            }
            catch(Exception exc)
            {
                errors.Add(Error.NewError("USH000", "Unhandled exception occured in UpdateServicesHost.PreLoad", exc));
            }
            return errors;
        }

        public ErrorList Load()
        {
            ErrorList errors = new ErrorList();
            try
            {
                LogHelper.Instance.Log("Update Services Kernel Extension Load:");
                // Errors from proxy initialization are merged the same way. Execution continues
                // even if the proxy reported errors.
                errors.AddRange(UpdateManagerServiceProxy.Instance.Initialize());
                var prefSvc = ServiceLocator.Instance.GetService<IPreferenceService>();
                // If no preference service is registered, neither the preference pages nor the
                // listener thread are started. Load still logs that it loaded.
                if(prefSvc != null)
                {
                    prefSvc.AddPreferencePage("UpdateServices_General", @"Remote Services\Store Services", "Update Services/General", PreferencePageTarget.Machine, new GeneralPreferencePage());
                    prefSvc.AddPreferencePage("UpdateServices_Config", @"Local Services\Update Services", "Update Services/Configuration", PreferencePageTarget.Machine, new ConfigPreferencePage());
                    // The listener is set up on its own thread, so Load does not wait for the
                    // listener to be created or started.
                    _thread = new Thread(ExecuteListener);
                    // The apartment state has to be set before Start. TrySetApartmentState returns
                    // false instead of throwing if the state can't be applied.
                    _thread.TrySetApartmentState(ApartmentState.MTA);
                    _thread.Start();
                }
                LogHelper.Instance.Log("...Loaded.");
            }
            catch(Exception exc)
            {
                errors.Add(Error.NewError("USH001", "Unhandled exception occured in UpdateServicesHost.Load", exc));
            }
            return errors;
        }

        public ErrorList Reset()
        {
            ErrorList errors = new ErrorList();
            LogHelper.Instance.Log("Update Services Kernel Extension Reset:");
            var svc = ServiceLocator.Instance.GetService<IKernelFunctionRegistryService>();
            // If the registry service is missing, nothing is registered and Reset still returns an
            // empty list.
            if(svc != null) {
                // Each call passes the assembly that contains the given type, along with a group
                // name.
                svc.RegisterKernelFunctions(typeof(UpdateManagerServiceFunctions).Assembly, "Update Services");
                svc.RegisterKernelFunctions(typeof(ConfigurationServiceFunctions).Assembly, "Configuration Services");
            }
            LogHelper.Instance.Log("...Reset.");
            return errors;
        }

        public ErrorList Activate()
        {
            ErrorList errors = new ErrorList();
            try
            {
                LogHelper.Instance.Log("Update Services Kernel Extension Activate:");
                LogHelper.Instance.Log("...Activated.");
            }
            catch(Exception exc)
            {
                errors.Add(Error.NewError("USH002", "Unhandled exception occured in UpdateServicesHost.Activate", exc));
            }
            return errors;
        }

        public ErrorList Deactivate()
        {
            ErrorList errors = new ErrorList();
            try
            {
                LogHelper.Instance.Log("Update Services Kernel Extension Deactivate:");
                LogHelper.Instance.Log("...Deactivated.");
            }
            catch(Exception exc)
            {
                errors.Add(Error.NewError("USH003", "Unhandled exception occured in UpdateServicesHost.Deactivate", exc));
            }
            return errors;
        }

        public void HandleHostCrash(Exception e)
        {
        }

        /// <summary>
        /// Runs on _thread, which Load starts.
        /// </summary>
        internal void ExecuteListener()
        {
            try
            {
                // The command repository is given these assembly file names before the listener is
                // created. The list includes this extension's own assembly, which holds
                // EngineCommand.
                CommandRepository.AssemblyPatterns = new string[] { "Brarito.DVD.UpdateServices.dll", "Brarito.UpdateServices.KernelExtension.dll", "kioskengine.exe", "Brarito.IPC.Framework.dll" };
                // The listener URL comes from machine settings, and the default shown here is used
                // when the key is absent. If the settings store isn't registered, the resulting
                // exception is caught and logged below.
                string url = ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<string>("Local Services\\Update Services", "KioskEngineServiceUrl", "rcp://localhost:8004");
                _listener = IPCServiceHost.Create(IPCProtocol.Parse(url), AssemblyInfoHelper.GetProductName(typeof(EngineCommand).Assembly), AssemblyInfoHelper.GetVersion(typeof(EngineCommand).Assembly), AssemblyInfoHelper.GetCopyright(typeof(EngineCommand).Assembly), 3, 3, 8192, 64, 5);
                // The host and port logged here come from the protocol parsed out of the URL.
                LogHelper.Instance.Log(string.Format("Start Service Listener for interface '{0}' on port '{1}'.", _listener.Protocol.Host, _listener.Protocol.Port), LogEntryType.Info);
                _listener.Start();
            }
            catch(Exception exc)
            {
                // Failures here are only logged and the thread ends. Load has already returned, so
                // its ErrorList never reflects a listener failure.
                LogHelper.Instance.Log("Top level exception caught", exc);
            }
        }

        #endregion

        #region IKernelExtensionHost

        /// <summary>
        /// This property is set by the caller and is not read anywhere in this class.
        /// </summary>
        public IKernelExtension Extension { get; set; }

        /// <summary>
        /// The supplied action is ignored.
        /// </summary>
        public void RegisterCommunicationActivity(Action<object, EventArgs> action)
        {
        }
        #endregion

        /// <summary>
        /// _thread is assigned only in Load, and _listener only on that thread in ExecuteListener.
        /// </summary>
        private Thread _thread;
        private IPCServiceHost _listener;
    }
}
