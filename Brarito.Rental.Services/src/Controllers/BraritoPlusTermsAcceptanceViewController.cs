/*
 * Drives the Brarito+ terms acceptance screen. The caller passes the chosen subscription product
 * and an email address. The product is stored on a new view model, which supplies the terms text
 * and later hands the product to the signup service when Accept is pressed. The check mark's
 * ticked state lives in the session's browse state, not in the view model.
 * ConfigureCheckMarkAndAcceptButton turns that flag into the mark's visibility and the accept
 * button's text and enabled state, both at setup and after each tap.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Services.BraritoPlus;
using Brarito.Rental.Services.Session;
using Brarito.Rental.UI;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using System.Windows;

namespace Brarito.Rental.Services.Controllers
{
    /// <summary>
    /// Holds the inputs of ConfigureBraritoPlusTermsAcceptanceView: the email is shown as given,
    /// and the product supplies the terms and is what signup receives.
    /// </summary>
    public class BraritoPlusTermsAcceptanceViewParameters
    {
        public string EmailAddress { get; set; }
        public IBraritoPlusSubscriptionProduct BraritoPlusSubscriptionProduct { get; set; }
    }

    public class BraritoPlusTermsAcceptanceViewController : BaseViewController
    {
        /// <summary>
        /// When a view is found, the parameters object and its product must be non-null, since both
        /// are dereferenced while the model is built.
        /// </summary>
        public static void ConfigureBraritoPlusTermsAcceptanceView(BraritoPlusTermsAcceptanceViewParameters braritoPlusTermsAcceptanceViewParameters)
        {
            var view = GetViewUserControl();
            if (view != null)
            {
                StopIdleTimer();

                var viewModel = new BraritoPlusTermsAcceptanceViewModel() { BraritoPlusSubscriptionProduct = braritoPlusTermsAcceptanceViewParameters.BraritoPlusSubscriptionProduct };
                ConfigureText(viewModel, braritoPlusTermsAcceptanceViewParameters.EmailAddress);
                viewModel.CheckMarkCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), CheckMarkCommand_Execute, null);
                viewModel.AcceptButtonCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), AcceptButtonCommand_Execute, null);
                viewModel.BackButtonCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), BackButtonCommand_Execute, null);
                viewModel.TermsAndPrivacyButtonCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), TermsAndPrivacyButtonCommand_Execute, null);
                view.DataContext = viewModel;
                StartIdleTimer();
            }
        }

        private static void ConfigureText(BraritoPlusTermsAcceptanceViewModel braritoPlusTermsAcceptanceViewModel, string emailAddress)
        {
            if (braritoPlusTermsAcceptanceViewModel != null)
            {
                OrchestrationService.SetCurrentUICulture();

                braritoPlusTermsAcceptanceViewModel.TitleText = Resources.brarito_plus_terms_acceptance_title_text;
                // Comparing IsLoggedIn with true treats a null session or a null personalization
                // session as not logged in, so those cases get the new-account subtitle.
                braritoPlusTermsAcceptanceViewModel.SubtitleText = Session.Session.Instance?.PersonalizationSession?.IsLoggedIn == true ? Resources.brarito_plus_terms_acceptance_subtitle_text_existing_account : Resources.brarito_plus_terms_acceptance_subtitle_text_new_account;
                braritoPlusTermsAcceptanceViewModel.EmailText = emailAddress;
                braritoPlusTermsAcceptanceViewModel.TermsHeader = Resources.brarito_plus_terms_acceptance_terms_header;
                braritoPlusTermsAcceptanceViewModel.TermsText = braritoPlusTermsAcceptanceViewModel.BraritoPlusSubscriptionProduct.AcceptanceTerms;
                ConfigureCheckMarkAndAcceptButton(braritoPlusTermsAcceptanceViewModel);
            }
        }

        private static void ConfigureCheckMarkAndAcceptButton(BraritoPlusTermsAcceptanceViewModel braritoPlusTermsAcceptanceViewModel)
        {
            OrchestrationService.SetCurrentUICulture();
            // The flag outlives this view model, so a rebuilt screen shows the box as the session
            // state last left it; Hidden keeps the mark's layout space in WPF while it is
            // invisible.
            bool isChecked = Session.Session.Instance.BrowseState.IsBraritoPlusTermsAcceptanceCheckMarkChecked;
            braritoPlusTermsAcceptanceViewModel.CheckMarkVisibility = isChecked ? Visibility.Visible : Visibility.Hidden;
            // Text and enabled state move together: when unticked, the button shows the
            // disabled-text resource and is disabled.
            braritoPlusTermsAcceptanceViewModel.AcceptButtonText = isChecked ? Resources.brarito_plus_terms_acceptance_button_enabled_text : Resources.brarito_plus_terms_acceptance_button_disabled_text;
            braritoPlusTermsAcceptanceViewModel.AcceptButtonIsEnabled = isChecked;
        }

        private static void CheckMarkCommand_Execute()
        {
            ProcessWPFHit();
            AnalyticsService?.AddButtonPressEvent("BraritoPlusTermsAcceptanceCheckMark");

            var viewModel = GetViewModel<BraritoPlusTermsAcceptanceViewModel>();
            if (viewModel != null)
            {
                // Each tap flips the flag, and the screen is then redrawn from the new value. With
                // no current view model the tap is still logged, but the flag is unchanged.
                Session.Session.Instance.BrowseState.IsBraritoPlusTermsAcceptanceCheckMarkChecked = !Session.Session.Instance.BrowseState.IsBraritoPlusTermsAcceptanceCheckMarkChecked;
                ConfigureCheckMarkAndAcceptButton(viewModel);
            }
        }

        private static void AcceptButtonCommand_Execute()
        {
            AnalyticsService?.AddButtonPressEvent("BraritoPlusTermsAcceptanceAcceptButton");

            var viewModel = GetViewModel<BraritoPlusTermsAcceptanceViewModel>();
            if (viewModel != null)
            {
                // This handler does not read the tick flag itself; signup receives the product
                // stored at configure time.
                BraritoPlusSignupService.AddBraritoPlusSubscriptionPrerequisites(viewModel.BraritoPlusSubscriptionProduct);
            }
        }

        private static void BackButtonCommand_Execute()
        {
            AnalyticsService?.AddButtonPressEvent("BraritoPlusTermsAcceptanceBackButton");

            // Back unwinds to the offer detail view by name rather than going back one step.
            OrchestrationService.UnwindToSafe("brarito_plus_offer_detail_view", true, "BraritoPlusTermsAcceptanceBackButton");
        }

        private static void TermsAndPrivacyButtonCommand_Execute()
        {
            AnalyticsService?.AddButtonPressEvent("BraritoPlusTermsAcceptanceTermsAndPrivacyButton");

            HelpViewController.ShowBraritoPlus();
        }
    }
}
