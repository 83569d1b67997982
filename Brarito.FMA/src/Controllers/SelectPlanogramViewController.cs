/*
 * Drives the planogram picker. On entry it lists the active planograms sorted by name and adds
 * commands to close, pick one or force a server sync. Picking saves the choice through the kiosk
 * client's planogram service, then steps back from this view. A forced sync opens the FMA popup
 * with a message chosen by the sync call's result. That popup's Continue calls ViewGoBackSafe with
 * "sync message".
 */
using Brarito.FMA.Models;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Planogram;
using Brarito.Rental.Services;
using Brarito.Rental.UI;
using System;
using System.Linq;

namespace Brarito.FMA.Controllers
{
    public class SelectPlanogramViewController : BaseViewController
    {
        public static void ConfigureView()
        {
            var service = Brarito.Core.ServiceLocator.Instance.GetService<Rental.Model.KioskClientService.IKioskClientService>();
            var planogramService = service?.Planogram;

            var userControl = GetViewUserControl();
            // The view model is built only when the control has none, so a list loaded on an
            // earlier entry is reused, not reloaded.
            var viewModel = GetViewModel();
            if (viewModel == null)
            {
                viewModel = new SelectPlanogramViewModel();

                viewModel.CloseCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), () =>
                {
                    CloseButtonClickedAction();
                });

                viewModel.SelectCommand = DynamicRouting.RegisterRoutedCommand<Rental.Model.Planogram.Planogram>(new DynamicRoutedCommand(), (p) =>
                {
                    SelectPlanogram(p);
                });

                viewModel.ForceSyncCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), () =>
                {
                    ForceSyncPlanograms();
                });


                // With no planogram service the list stays the model's empty default.
                var list = planogramService?.GetActivePlanograms();
                if (list != null)
                {
                    viewModel.Planograms = list.OrderBy(p => p.Name);
                }
            }

            userControl.DataContext = viewModel;
        }

        private static void SelectPlanogram(Planogram p)
        {
            var service = Brarito.Core.ServiceLocator.Instance.GetService<Rental.Model.KioskClientService.IKioskClientService>();
            var planogramService = service?.Planogram;

            // The choice is saved before going back, so a view that reads the selected planogram
            // on entry sees it.
            planogramService?.SaveSelectedPlanogram(p);

            OrchestrationService.ViewGoBackSafe(Views.Constants.ViewNames.SelectPlanogramView);
        }

        /// <summary>
        /// Goes back to the planogram shown; with none selected, that view would open this one again, so it
        /// unwinds to the menu instead.
        /// </summary>
        private static void CloseButtonClickedAction()
        {
            if (Brarito.Core.ServiceLocator.Instance.GetService<Rental.Model.KioskClientService.IKioskClientService>()?.Planogram?.GetSelectedPlanogram() == null)
                OrchestrationService.UnwindToSafe(Views.Constants.ViewNames.MainMenuView, true, Views.Constants.ViewNames.SelectPlanogramView);
            else
                OrchestrationService.ViewGoBackSafe(Views.Constants.ViewNames.SelectPlanogramView);
        }

        private static SelectPlanogramViewModel GetViewModel()
        {
            var userControl = GetViewUserControl();
            return userControl?.DataContext as SelectPlanogramViewModel;
        }

        private static void ForceSyncPlanograms()
        {
            var parameters = new PopupMessageViewParameters();
            parameters.ContinueAction = new Action(() =>
            {
                OrchestrationService.ViewGoBackSafe("sync message");
            });

            var service = Brarito.Core.ServiceLocator.Instance.GetService<Brarito.Rental.Model.KioskClientService.IKioskClientService>();
            var planogramService = service?.Planogram;

            // Both a missing service and SyncPlanograms(true) returning false give the offline
            // message.
            if (planogramService?.SyncPlanograms(true) ?? false)
                parameters.MessageText =
                    "Planogram file download in progress. Please allow a few minutes for the download to complete.";
            else
                parameters.MessageText =
                    "Unable to sync planograms with server. Please ensure the kiosk is on line.";

            // The parameters travel with the view frame, and the popup's definition hands them to
            // its controller.
            OrchestrationService.ViewShow(Views.Constants.ViewNames.FmaPopupMessageView, parameters);
        }
    }
}
