using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Lua;
using Brarito.REDS.Framework;
using Brarito.Rental.Model;
using System;
using System.Threading;
using System.Windows.Forms;

namespace Brarito.KioskEngine.Kernel
{
    /// <summary>
    /// Process-wide state for shutdown gating and the Lua data-store error callback.
    /// </summary>
    public static class EnvironmentFunctions
    {
        private static bool m_safeShutdownFlagged;
        private static LuaFunction m_dataStoreErrorHandler;

        /// <summary>
        /// Returns false while the field maintenance or control panel manifest is loaded.
        /// </summary>
        public static bool CanShutdown()
        {
            //Return false if can switch fails
            if (!CanSwitch()) return false;

            var bundleSvc = ServiceLocator.Instance.GetService<IResourceBundleService>();
            IManifestInfo manifestInfo = null;
            // A missing bundle service or manifest leaves the product name null, which is not
            // blocked.
            bundleSvc?.GetManifest(ref manifestInfo);
            var productName = manifestInfo?.ProductName;

            var message = "Kiosk Engine is checking if it can shut-down";
            if (productName == "Field Maintenance Application" || productName == "Control Panel Application")
            {
                LogHelper.Instance.Log(productName);
                LogHelper.Instance.Log(message);
                return false;
            }

            LogHelper.Instance.Log(message);

            var appState = ServiceLocator.Instance.GetService<IApplicationState>();
            var rentalService = ServiceLocator.Instance.GetService<IBraritoRental>();
            // Shutdown is allowed when the rental service reports no active session, or in
            // maintenance mode. A missing rental service makes the first test false.
            return rentalService?.IsRentalSessionActive() == false || (appState?.IsInMaintenanceMode ?? false);
        }

        public static bool CanRestart()
        {
            if (!CanSwitch()) return false;
            LogHelper.Instance.Log("Kiosk Engine is requesting a restart");
            var rentalService = ServiceLocator.Instance.GetService<IBraritoRental>();
            return rentalService?.IsRentalSessionActive() == false;
        }

        public static bool CanSwitch()
        {
            LogHelper.Instance.Log("Start CanSwitch Check");
            var bundleSvc = ServiceLocator.Instance.GetService<IResourceBundleService>();
            var extensionSvc = ServiceLocator.Instance.GetService<IKernelExtensionService>();
            // Switching is refused while the application is still starting.
            bool performingStartup = ServiceLocator.Instance.GetService<IEngineApplication>()?.AppStarting ?? false;

            LogHelper.Instance.Log("Performing Startup: {0}", performingStartup);

            bool can = true;
            //For rental, do not switch if there's a rental session active.
            if (bundleSvc != null && bundleSvc.IsRentalRunning)
            {
                var rentalService = ServiceLocator.Instance.GetService<IBraritoRental>();
                // A missing rental service counts as no active session.
                if (rentalService?.IsRentalSessionActive() ?? false)
                {
                    LogHelper.Instance.Log("CanSwitch Check: Rental Session Active: true");
                    can = false;
                }
            }

            ErrorList errors = default(ErrorList);
            if (can)
            {
                // The extension service is dereferenced without a null check, so it must be
                // registered by the time this runs.
                can = !performingStartup && extensionSvc.CanSwitch(out errors);
            }

            LogHelper.Instance.Log("CanSwitch: {0}", can);
            return can;
        }

        /// <summary>
        /// Flags the application so that the next safe shutdown request is allowed.
        /// </summary>
        public static void FlagForSafeShutdown()
        {
            // One-shot permission that ApplySafeShutdown consumes.
            m_safeShutdownFlagged = true;
        }

        /// <summary>
        /// Resets the environment.
        /// </summary>
        public static void Reset()
        {
            LogHelper.Instance.Log("Reset EnvironmentFunctions");
            if (m_dataStoreErrorHandler != null)
            {
                LogHelper.Instance.Log("...Reset data store errors handler.");
                m_dataStoreErrorHandler.Dispose();
                m_dataStoreErrorHandler = null;
            }
        }

        [KernelFunction(Name = "kernel.applysafeshutdown")]
        internal static void ApplySafeShutdown()
        {
            if (!m_safeShutdownFlagged)
            {
                LogHelper.Instance.Log("kernel.applysafeshutdown is not allowed now; returning.");
                return;
            }

            // The flag is cleared before exiting, so each FlagForSafeShutdown allows exactly one
            // safe exit.
            m_safeShutdownFlagged = false;
            LogHelper.Instance.Log("kernel.applysafeshutdown is allowed; calling Application.Exit().");

            Application.Exit();
        }

        /// <summary>
        /// Unsafe shutdown: this will ALWAYS shutdown the app!
        /// </summary>
        [KernelFunction(Name = "kernel.applyunsafeshutdown")]
        internal static void ApplyUnSafeShutdown()
        {
            LogHelper.Instance.Log("kernel.applyunsafeshutdown; calling Application.Exit().");
            Application.Exit();
        }

        /// <summary>
        /// This will be a 
        /// custom callback to allow
        /// the inventory lua script to
        /// handle when DataStores
        /// do not get loaded properly at startup
        /// with the e.startup event.
        /// </summary>
        /// <param name="handleDataStoreErrors">The data store handling callback.</param>
        [KernelFunction(Name = "kernel.registerdatastoreerrorhandler")]
        internal static void RegisterDataStoreErrorHandler(LuaFunction handleDataStoreErrors)
        {
            // Replaces any earlier handler without disposing it. Reset releases the current one.
            m_dataStoreErrorHandler = handleDataStoreErrors;
        }

        /// <summary>
        /// Allows lua to handle any data store errors registered into the system.
        /// </summary>
        /// <param name="dataStore">The data store that had the issue.</param>
        /// <returns>true if the application should back up all data stores and create new ones, false otherwise</returns>
        public static bool HandleDataStoreErrors(string dataStore)
        {
            if (m_dataStoreErrorHandler == null) return false;
            var results = m_dataStoreErrorHandler.Call(dataStore);
            // A handler that returns nothing means false. A non-boolean first result throws an
            // InvalidCastException.
            return results != null && results.Count > 0 && (bool)results[0];
        }

        [KernelFunction(Name = "kernel.hasvalidcardreader")]
        internal static bool HasValidCardReader()
        {
            var envNotificationSvc = ServiceLocator.Instance.GetService<IEnvironmentNotificationService>();
            // Without the notification service the reader counts as invalid. When checking is
            // disabled, any reader passes.
            return envNotificationSvc != null && (!envNotificationSvc.CheckCardReader || envNotificationSvc.HasValidCardReader);
        }

        [KernelFunction(Name = "kernel.wait")]
        internal static void Wait(int delay)
        {
            LogHelper.Instance.Log($"Wait {delay}", LogEntryType.Info);
            // Blocks the calling thread for delay milliseconds, because the event is never
            // signalled.
            new ManualResetEvent(false).WaitOne(delay);
        }

        [KernelFunction(Name = "kernel.handle_disconnected_usb_card_reader")]
        internal static void HandleDisconnectedCardReader()
        {
            var envNotificationSvc = ServiceLocator.Instance.GetService<IBraritoRental>();
            envNotificationSvc?.EnterMaintenanceModeBecauseOfDisconnectedCardReader();
        }
    }
}
