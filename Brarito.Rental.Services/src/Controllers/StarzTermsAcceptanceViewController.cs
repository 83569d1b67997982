/*
 * Drives the Starz terms acceptance screen that takes an email address and an offer. The checkbox
 * state lives in the session's BrowseState rather than the view model, so rebuilding the screen
 * keeps it. Each toggle flips that flag and re-derives the checkmark, the accept button text and
 * whether accept is enabled. Accept passes the product to
 * StarzSignupService.AddStarzSubscriptionPrerequisites, and back unwinds to the offer detail view.
 */
using Brarito.Core;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Services.Session;
using Brarito.Rental.Services.Starz;
using Brarito.Rental.UI;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using System.Windows;

namespace Brarito.Rental.Services.Controllers
{
    /// <summary>
    /// Carries the data the terms screen needs: the email address to display and the offer being
    /// accepted.
    /// </summary>
    public class StarzTermsAcceptanceViewParameters
    {
        public string EmailAddress { get; set; }
        public IStarzSubscriptionProduct StarzSubscriptionProduct { get; set; }
    }

    public class StarzTermsAcceptanceViewController : BaseViewController
    {
        /// <summary>
        /// The parameters object is dereferenced without a null check, and its product is read
        /// later for the terms text.
        /// </summary>
        public static void ConfigureStarzTermsAcceptanceView(StarzTermsAcceptanceViewParameters starzTermsAcceptanceViewParameters)
        {
            FrameworkElement view;

            if ((view = GetViewUserControl()) != null)
            {
                StopIdleTimer();
                // The commands are registered before the DataContext is set, so the bound model is
                // complete when the view first sees it.
                var starzTermsAcceptanceViewModel = new StarzTermsAcceptanceViewModel { StarzSubscriptionProduct = starzTermsAcceptanceViewParameters.StarzSubscriptionProduct };
                ConfigureText(starzTermsAcceptanceViewModel, starzTermsAcceptanceViewParameters.EmailAddress);
                starzTermsAcceptanceViewModel.CheckMarkCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), CheckMarkCommand_Execute);
                starzTermsAcceptanceViewModel.AcceptButtonCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), AcceptButtonCommand_Execute);
                starzTermsAcceptanceViewModel.BackButtonCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), BackButtonCommand_Execute);
                starzTermsAcceptanceViewModel.TermsAndPrivacyButtonCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), TermsAndPrivacyButtonCommand_Execute);

                view.DataContext = starzTermsAcceptanceViewModel;
                StartIdleTimer();
            }
        }

        private static void ConfigureText(StarzTermsAcceptanceViewModel starzTermsAcceptanceViewModel, string emailAddress)
        {
            if (starzTermsAcceptanceViewModel != null)
            {
                OrchestrationService.SetCurrentUICulture();

                starzTermsAcceptanceViewModel.TitleText = Resources.starz_terms_acceptance_title_text;
                // Logged-in sessions get the existing-account subtitle. A missing session counts
                // as a new account.
                starzTermsAcceptanceViewModel.SubtitleText = (Session.Session.Instance?.PersonalizationSession?.IsLoggedIn ?? false) ? Resources.starz_terms_acceptance_subtitle_text_existing_account : Resources.starz_terms_acceptance_subtitle_text_new_account;
                starzTermsAcceptanceViewModel.EmailText = emailAddress;
                starzTermsAcceptanceViewModel.TermsHeader = Resources.starz_terms_acceptance_terms_header;
                starzTermsAcceptanceViewModel.TermsText = starzTermsAcceptanceViewModel.StarzSubscriptionProduct.AcceptanceTerms;

                ConfigureCheckMarkAndAcceptButton(starzTermsAcceptanceViewModel);
            }
        }

        /// <summary>
        /// Called at setup and after each toggle, so the checkmark, button text and enabled state
        /// always follow the stored flag.
        /// </summary>
        private static void ConfigureCheckMarkAndAcceptButton(StarzTermsAcceptanceViewModel starzTermsAcceptanceViewModel)
        {
            // Repeated here because the checkmark handler calls this method directly without going
            // through ConfigureText.
            OrchestrationService.SetCurrentUICulture();

            var isCheckMarkChecked = Session.Session.Instance.BrowseState.IsStarzTermsAcceptanceCheckMarkChecked;
            // Hidden rather than Collapsed, so an unchecked mark keeps its layout space.
            starzTermsAcceptanceViewModel.CheckMarkVisibility = isCheckMarkChecked ? Visibility.Visible : Visibility.Hidden;
            starzTermsAcceptanceViewModel.AcceptButtonText = isCheckMarkChecked ? Resources.starz_terms_acceptance_button_enabled_text : Resources.starz_terms_acceptance_button_disabled_text;
            starzTermsAcceptanceViewModel.AcceptButtonIsEnabled = isCheckMarkChecked;
        }

        private static void CheckMarkCommand_Execute()
        {
            ProcessWPFHit();
            AnalyticsService?.AddButtonPressEvent("StarzTermsAcceptanceCheckMark");

            var starzTermsAcceptanceViewModel = GetViewModel<StarzTermsAcceptanceViewModel>();

            if (starzTermsAcceptanceViewModel != null)
            {
                // Flips the session flag, which persists beyond this view model, then redraws from
                // it.
                Session.Session.Instance.BrowseState.IsStarzTermsAcceptanceCheckMarkChecked = !Session.Session.Instance.BrowseState.IsStarzTermsAcceptanceCheckMarkChecked;
                ConfigureCheckMarkAndAcceptButton(starzTermsAcceptanceViewModel);
            }
        }

        private static void AcceptButtonCommand_Execute()
        {
            AnalyticsService?.AddButtonPressEvent("StarzTermsAcceptanceAcceptButton");

            var starzTermsAcceptanceViewModel = GetViewModel<StarzTermsAcceptanceViewModel>();

            if (starzTermsAcceptanceViewModel != null)
            {
                // Hands the product on for the next sign-up step. The button stays disabled until
                // the checkmark is set.
                StarzSignupService.AddStarzSubscriptionPrerequisites(starzTermsAcceptanceViewModel.StarzSubscriptionProduct);
            }
        }

        private static void BackButtonCommand_Execute()
        {
            AnalyticsService?.AddButtonPressEvent("StarzTermsAcceptanceBackButton");
            // Unwinds to the named offer detail frame instead of stepping back a single view.
            OrchestrationService.UnwindToSafe("starz_offer_detail_view", true, "StarzTermsAcceptanceBackButton");
        }

        private static void TermsAndPrivacyButtonCommand_Execute()
        {
            AnalyticsService?.AddButtonPressEvent("StarzTermsAcceptanceTermsAndPrivacyButton");
            HelpViewController.ShowSubscriptions();
        }
    }
}
