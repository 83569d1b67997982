/*
 * Runs the control panel login flow. ShowLogin opens the login view with a LoginInfo carrying
 * three callbacks, and that view invokes one of them. Authentication gets its services from the
 * service locator, puts the machine's store number on the user data, and passes the result to the
 * user data's own callback. Cancel and continue both first go back from the login view, then
 * either reactivate the default resource bundle or show the control panel view.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.Rental.Model.Authentication;
using Brarito.Rental.Services;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Views;
using System;
using System.Windows;

namespace Brarito.ControlPanel.UI
{
    public class ControlPanelFunctions
    {

        private static void ActivateDefaultBundle()
        {
            LogHelper.Instance.LogTo("UserLoginLog", "Control Panel | Login cancel button pressed");
            // Going back comes before the bundle switch, so the view change is already made even
            // if activation throws.
            OrchestrationService.ViewGoBackSafe("Control Panel Login closed", true);

            try
            {
                ServiceLocator.Instance.GetService<IResourceBundleService>().ActivateDefaultBundle();
            }
            catch (Exception exception)
            {
                // Failures are logged and swallowed, so the cancel action never throws to its
                // caller.
                LogHelper.Instance.Log("Error in Kernel Function activatedefaultbundle.", exception);
            }
        }
        private static void AuthenticateUser(UserData userData)
        {
            var fail = true;
            var authenticationServices = ServiceLocator.Instance.GetService<IAuthenticationServices>();
            if (authenticationServices != null)
            {
                var callbackService = ServiceLocator.Instance.GetService<ICallbackService>();
                var machineSettingsStore = ServiceLocator.Instance.GetService<IMachineSettingsStore>();
                if (callbackService != null && machineSettingsStore != null)
                {
                    // The store number comes from the machine settings and overwrites whatever the
                    // caller put in userData.
                    userData.StoreNumber = machineSettingsStore.StoreNumberString();
                    authenticationServices.Authenticate(userData.StoreNumber, userData.Id, userData.Password, true,
                        result => { userData.AuthenticationResultCallback(result); });

                    // Only the request is issued here; the outcome reaches userData later through
                    // the lambda above.
                    fail = false;
                }
            }

            if (fail)
            {
                LogHelper.Instance.LogTo("UserLoginLog", "Control Panel | Login IAuthenticationServices or ICallbackService failed");
                // A null result tells the callback that no authentication request was made, so the
                // callback still runs on this path.
                userData.AuthenticationResultCallback(null);
            }
        }

        private static void DisplayControlPanelView()
        {
            OrchestrationService.ViewGoBackSafe("Control Panel Login closed", true);
            OrchestrationService.ViewShow("control_panel_view");
        }

        public static void ShowLogin()
        {
            LogHelper.Instance.Log("Control Panel Login starting.");

            // Without a view service, nothing is shown and no callbacks are ever registered.
            if (ServiceLocator.Instance.GetService<IViewService>() != null)
            {
                var loginInfo = new LoginInfo { AuthenticateAction = AuthenticateUser, CancelAction = ActivateDefaultBundle, ContinueAction = DisplayControlPanelView };
                OrchestrationService.ViewShow("control_panel_login_view", loginInfo);
            }
        }
    }
}
