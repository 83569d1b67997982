/*
 * Sets up the maintenance screen and tracks how long the kiosk stays in it. ConfigureView fills
 * the view model with resource texts, the store ID and ZIP code (with fallbacks), an error code
 * and a background chosen from that code. It then publishes the code as a macro and starts a
 * repeating timer that reports time in maintenance. The view model and its timer are kept in the
 * view's DataContext, so calling ConfigureView again reuses them rather than adding a second
 * timer. LeaveMaintenanceView stops that timer, reports zero minutes, signals that maintenance
 * mode has ended and then refreshes or initializes hardware state.
 */
#region Using Directives
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Brarito.Core;
using Brarito.HardwareServices.Proxy.ComponentModel;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.Profile;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.UI.Views;
using Brarito.Rental.UI.Views.Constants;
#endregion

namespace Brarito.Rental.Services.Controllers
{
    /// <summary>
    /// This class provides functionality to the MaintenanceView object.
    /// </summary>
    public class MaintenanceViewController : BaseViewController

    {
        #region Constants
        /// <summary>
        /// LeaveMaintenanceView finds the timer through the timer service by this name, so both
        /// sides must use the same string.
        /// </summary>
        private const string timerName = "minutes-in-maintenance";
        /// <summary>
        /// UpdateMaintenanceStatistics adds 10 minutes per tick, which is only right while this
        /// interval stays at 10 minutes.
        /// </summary>
        private const int timerInterval = 600000; // 10 minutes
        #endregion

        #region Public Methods

        public static void ConfigureView(string errorCode)
        {
			StopIdleTimer();
            var view = GetViewUserControl();
            // The idle timer is already stopped even when there is no view to configure.
            if (view == null) return;

            // Reusing the model already in DataContext keeps its MaintenanceTimer and
            // MinutesInMaintenance across repeated calls.
            var viewModel = GetViewModel();
            if (viewModel == null)
            {
                viewModel = new MaintenanceViewModel();
            }

            viewModel.Title = Resources.maintenance_view_title;
            viewModel.TextLine1 = Resources.maintenance_view_line1;
            viewModel.TextLine2 = Resources.maintenance_view_line2;
            viewModel.TextLine3 = Resources.maintenance_view_line3;
            viewModel.Footnote = Resources.maintenance_view_footnote;

            Store store = null;
            try
            {
                // A missing data service gives a null store, which takes the same fallback path as
                // an exception.
                store = ServiceLocator.Instance.GetService<IDataService>()?.GetStore();
            }
            catch (Exception exception)
            {
                LogHelper.Instance.LogException("Unable to retrieve store from data service.", exception);
            }

            string storeId = "";
            string zipCode = "";
            if (store == null)
            {
                // Without a store, the ID comes from machine settings, defaulting to "Not
                // Configured", and the ZIP shows "Error".
                storeId = ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue("Store", "ID", "Not Configured");
                zipCode = "Error";
            }
            else
            {
                storeId = store.StoreId.ToString();
                // Keeps at most the first five characters, so "12345-6789" becomes "12345" and a
                // shorter value is kept whole.
                zipCode = store.Zip.Substring(0, Math.Min(store.Zip.Length, 5));
            }

            viewModel.StoreNumberText = string.Format(
                global::Brarito.Rental.UI.Properties.Resources.maintenance_view_kiosk_string, storeId);
            viewModel.ZipCodeText = string.Format(
                global::Brarito.Rental.UI.Properties.Resources.maintenance_view_zip_string, zipCode);
            viewModel.ErrorCodeText = string.Format(
                global::Brarito.Rental.UI.Properties.Resources.maintenance_view_error_string, errorCode);

            viewModel.BackgroundImage = GetBackgroundImageFromErrorCode(errorCode);

            ServiceLocator.Instance.GetService<IMacroService>()["MaintenanceView:ErrorCode"] = errorCode;

            if (viewModel.MaintenanceTimer == null)
            {
                viewModel.MaintenanceTimer = CreateMaintenanceTimer(viewModel);
            }
            // Maintenance mode is signalled to the hardware service only when the timer is
            // started, not on every reconfigure while it runs.
            if (viewModel.MaintenanceTimer.Enabled == false)
            {
                viewModel.MaintenanceTimer.Start();
                ServiceLocator.Instance.GetService<IHardwareService>()?.NotifyMaintModeState(true);
            }
            
            view.DataContext = viewModel;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Three codes map to green and one to orange; any other code, including null, gets red.
        /// </summary>
        private static BitmapImage GetBackgroundImageFromErrorCode(string errorCode)
        {
            switch (errorCode)
            {
                case "SOFT-FILE01":
                case "SOFT-FILE02":
                case "0032RSVB":
                    return MaintenanceViewBackgroundImages.GreenBackground;
                case "0016SYNC":
                    return MaintenanceViewBackgroundImages.OrangeBackground;
                default:
                    return MaintenanceViewBackgroundImages.RedBackground;
            }
        }

        public static void LeaveMaintenanceView()
        {
            // Looks up the running timer by the shared name rather than through the view model.
            ServiceLocator.Instance.GetService<ITimerService>()
                .GetTimer(timerName).Stop();
            // Reporting 0 resets the minutes-in-maintenance statistic once the kiosk leaves the
            // screen.
            OrchestrationService.SendHealthServicesMinutesInMaintenanceModeStatistics(0);
            ServiceLocator.Instance.GetService<IHardwareService>()?.NotifyMaintModeState(false);

            RefreshHardwareState();
        }

        private static MaintenanceViewModel GetViewModel()
		{
            var view = GetViewUserControl();
			if (view != null)
			{
				return view.DataContext as MaintenanceViewModel;
			}

			return null;
		}

		private static ITimer CreateMaintenanceTimer(MaintenanceViewModel model)
		{
			var service = ServiceLocator.Instance.GetService<ITimerService>();
		    // A new timer starts the count from zero.
		    model.MinutesInMaintenance = 0;
			var r = new Random();
			// Random.Next(100, 1000) adds 100 to 999 ms to the first tick only; later ticks follow
			// every 600000 ms.
			var initialInterval = timerInterval + r.Next(100, 1000);
			return service.CreateTimer(timerName, initialInterval, timerInterval, o => UpdateMaintenanceStatistics(model));

		}

		private static void UpdateMaintenanceStatistics(MaintenanceViewModel model)
		{
			if (model != null)
			{
				// Each tick adds 10, so the third tick reports 30 minutes.
				model.MinutesInMaintenance += 10;
				OrchestrationService.SendHealthServicesMinutesInMaintenanceModeStatistics(model.MinutesInMaintenance);
			}
		}

        private static void RefreshHardwareState()
        {
            var hardwareState = ServiceLocator.Instance.GetService<IHardwareState>();
            if (hardwareState == null)
            {
                LogHelper.Instance.Log("Hardware State was not found.");
                return;
            }

            // Hardware state that is already initialized is refreshed; otherwise it is initialized
            // now.
            if (hardwareState.IsInitialized)
            {
                hardwareState.Refresh();
            }
            else
            {
                hardwareState.Initialize();
            }
        }
        #endregion
    }
}
