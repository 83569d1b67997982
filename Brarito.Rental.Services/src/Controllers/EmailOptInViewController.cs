/*
 * Shows a yes/no prompt inviting the session's customer to receive marketing email, then goes back
 * and runs the caller's continue action. ConfigureView fills the texts, wires the two buttons,
 * binds the model and starts an idle timer. The Yes button, the No Thanks button and the timeout
 * all share one static lock object and the view model's HasActionExecuted flag, so only the first
 * of them acts. If the vend job is already complete when the view is configured, the view goes
 * back at once. LeaveView stops and removes the idle timer by the name it was created with.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.Services.Session;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Brarito.Rental.Services.Controllers
{
    public class EmailOptInViewController : BaseViewController
    {
        #region Methods
        public static void ConfigureView(Action continueAction)
        {
            FrameworkElement viewUserControl = GetViewUserControl();
            if (viewUserControl != null)
            {
                EmailOptInViewModel emailOptInViewModel = new EmailOptInViewModel();
                ConfigureTextAndVisibility(emailOptInViewModel);
                ConfigureCommands(emailOptInViewModel, continueAction);
                viewUserControl.DataContext = emailOptInViewModel;
                // The timer starts only after the model is bound, so a timeout always finds the
                // same view model the buttons use.
                ConfigureTimeoutTimer(emailOptInViewModel, continueAction);

                if (OrchestrationService.InvokeIsVendJobCompletedCallback())
                {
                    OrchestrationService.ViewGoBackSafe("email_optin_view vend job already completed", true);
                }
            }
        }

        private static void ConfigureTimeoutTimer(EmailOptInViewModel emailOptInViewModel, Action continueAction)
        {
            // The timeout comes from TTSGetTimeout for the "short" key, with 10000 passed as the
            // second argument.
            int emailOptInTimeout = OrchestrationService.TTSGetTimeout("short", 10000);
            IIdleTimer idleTimer = OrchestrationService.CreateIdleTimer("optin_view_timer");
            idleTimer.Initialize(emailOptInTimeout, () =>
            {
                LockHelper.TryLockObject(lockObject, () =>
                {
                    // Whichever of the timeout or a button runs first sets the flag, so the view
                    // goes back and continueAction runs once.
                    if (!emailOptInViewModel.HasActionExecuted)
                    {
                        emailOptInViewModel.HasActionExecuted = true;
                        LogHelper.Instance.Log("EmailOptInView timed out.");
                        OrchestrationService.ViewGoBackSafe("email_optin_view timeout", false);

                        continueAction?.Invoke();
                    }
                }, "EmailOptInView time out action");
            });
            idleTimer.Start();
        }

        /// <summary>
        /// The object is static, so every shown instance of this view serializes its three actions
        /// on it.
        /// </summary>
        private static object lockObject = new object();
        private static void ConfigureCommands(EmailOptInViewModel emailOptInViewModel, Action continueAction)
        {
            emailOptInViewModel.OnNoThanksButtonClicked += () =>
            {
                LockHelper.TryLockObject(lockObject, () =>
                {
                    if (!emailOptInViewModel.HasActionExecuted)
                    {
                        emailOptInViewModel.HasActionExecuted = true;
                        AnalyticsService?.AddButtonPressEvent("EmailOptInRejectOptIn");
                        OrchestrationService.ViewGoBackSafe("email_optin_view reject button hit", false);

                        continueAction?.Invoke();
                    }
                }, "EmailOptInView reject opt in action");
            };

            emailOptInViewModel.OnYesButtonClicked += () =>
            {
                LockHelper.TryLockObject(lockObject, () =>
                {
                    if (!emailOptInViewModel.HasActionExecuted)
                    {
                        emailOptInViewModel.HasActionExecuted = true;
                        AnalyticsService?.AddButtonPressEvent("EmailOptInAcceptOptIn");
                        // The opt-in is sent before the view goes back and continueAction runs.
                        SendKioskOptinForEmailCampaign();
                        OrchestrationService.ViewGoBackSafe("email_optin_view accept button hit", false);

                        continueAction?.Invoke();
                    }
                }, "EmailOptInView accept opt in action");
            };
        }

        /// <summary>
        /// Builds one email opt-in item using the current session user's email, which is null when
        /// there is no session or user info, and sends it for this kiosk.
        /// </summary>
        public static void SendKioskOptinForEmailCampaign()
        {
            IMarketingServices marketingServices = ServiceLocator.Instance.GetService<IMarketingServices>();
            IStoreManager storeManager = ServiceLocator.Instance.GetService<IStoreManager>();
            var optInItem = marketingServices.NewOptInItem();
            optInItem.Item_Type = KioskOptIntItemType.Unknown;
            optInItem.ItemId = 0;
            optInItem.OptInMethodData = Session.Session.Instance?.UserInfo?.Email;
            optInItem.OptInMethodType = OptInMethodType.Email;

            List<IOptInItem> optInItems = new List<IOptInItem>();
            optInItems.Add(optInItem);
            marketingServices.KioskOptIn(storeManager.KioskId, optInItems, null);
        }

        private static void ConfigureTextAndVisibility(EmailOptInViewModel emailOptInViewModel)
        {
            // The culture is set before the resource strings are read, so the texts below use it.
            SetCurrentUICulture();

            emailOptInViewModel.YesButtonText = UI.Properties.Resources.yes_button;
            emailOptInViewModel.NoThanksButtonText = UI.Properties.Resources.no_thanks_button;
            emailOptInViewModel.MessageText = UI.Properties.Resources.email_optin_offer_message;
        }

        public static void LeaveView()
        {
            OrchestrationService.StopIdleTimer("optin_view_timer");
            OrchestrationService.RemoveIdleTimer("optin_view_timer");
        }
        #endregion
    }
}
