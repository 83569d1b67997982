/*
 * Builds the Brarito+ offer selection screen. ConfigureView creates a fresh view model, fills its
 * texts and box art from resources and the data service, wires its five button commands and binds
 * the model to the current view, with the idle timer paused during setup. Each tier button looks
 * up a BraritoPlus subscription product by a fixed id and opens the detail view with it. The terms
 * button opens help, the scan button shows a QR code, and back returns through the orchestration
 * service. No state is kept between calls, since every configure builds a new model.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.UI;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Brarito.Rental.Services.Controllers
{
    /// <summary>
    /// Controller for the screen offering two Brarito+ subscription tiers; each tier opens the
    /// detail view for its own subscription id.
    /// </summary>
    public class BraritoPlusOfferSelectionViewController : BaseViewController
    {
        /// <summary>
        /// When no view user control is found nothing happens and the idle timer is left as it was;
        /// otherwise the timer is stopped during setup and restarted only after the DataContext is
        /// set.
        /// </summary>
        public static void ConfigureView()
        {
            var view = GetViewUserControl();
            if (view != null)
            {
                StopIdleTimer();

                var viewModel = new BraritoPlusOfferSelectionViewModel();
                ConfigureTextAndButtons(viewModel);
                ConfigureActions(viewModel);
                ConfigureTTS(viewModel);
                // The DataContext is assigned only after texts and commands are set, so the view
                // binds to a fully filled model.
                view.DataContext = viewModel;
                StartIdleTimer();
            }
        }

        private static void ConfigureTTS(BraritoPlusOfferSelectionViewModel braritoPlusOfferSelectionViewModel)
        {

        }

        private static void ConfigureActions(BraritoPlusOfferSelectionViewModel braritoPlusOfferSelectionViewModel)
        {
            if (braritoPlusOfferSelectionViewModel != null)
            {
                // Each button gets its own newly created routed command bound to a static handler,
                // so the handlers read nothing from this view model instance.
                braritoPlusOfferSelectionViewModel.BackButtonCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), BackButtonCommand_Execute, null);
                braritoPlusOfferSelectionViewModel.TermsButtonCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), TermsButtonCommand_Execute, null);
                braritoPlusOfferSelectionViewModel.Tier1AcceptButtonCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), Tier1AcceptButtonCommand_Execute, null);
                braritoPlusOfferSelectionViewModel.Tier2AcceptButtonCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), Tier2AcceptButtonCommand_Execute, null);
                braritoPlusOfferSelectionViewModel.ScanQRCodeButtonCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), ScanQRCodeButtonCommand_Execute, null);
            }
        }

        /// <summary>
        /// This is the only handler here that calls ProcessWPFHit before logging the press; it then
        /// opens the QR code display through BraritoPlusFunctions.
        /// </summary>
        private static void ScanQRCodeButtonCommand_Execute()
        {
            ProcessWPFHit();
            AnalyticsService?.AddButtonPressEvent("BraritoPlusOfferSelectionScanQRCodeButton");

            BraritoPlusFunctions.ShowBraritoPlusQRCode();
        }

        /// <summary>
        /// Tier 1 and tier 2 differ only in the analytics event name and the id handed to
        /// ShowBraritoPlusDetailView, which must equal a product's SubscriptionId exactly.
        /// </summary>
        private static void Tier1AcceptButtonCommand_Execute()
        {
            AnalyticsService?.AddButtonPressEvent("BraritoPlusOfferSelectionTier1AcceptButton");
            ShowBraritoPlusDetailView("RBPLUS_OFFER_1");
        }

        private static void Tier2AcceptButtonCommand_Execute()
        {
            AnalyticsService?.AddButtonPressEvent("BraritoPlusOfferSelectionTier2AcceptButton");
            ShowBraritoPlusDetailView("RBPLUS_OFFER_2");
        }

        /// <summary>
        /// Looks up the BraritoPlus product whose SubscriptionId matches exactly. A missing data
        /// service, a null product list or no match all end in the log line, and the current view
        /// stays on screen.
        /// </summary>
        private static void ShowBraritoPlusDetailView(string braritoPlusSubscriptionId)
        {
            List<ISubscriptionProduct> subscriptionProducts = null;
            // GetSubscriptionProducts fills the list through an out parameter; when the locator or
            // service is null the call is skipped and the list stays null.
            ServiceLocator.Instance?.GetService<IDataService>()?.GetSubscriptionProducts(out subscriptionProducts);
            // A product must both be of the BraritoPlus subscription type and carry the given id;
            // if several match, the first one wins.
            var subscriptionProduct = subscriptionProducts?.FirstOrDefault(x => x.SubscriptionType == SubscriptionType.BraritoPlus && x.SubscriptionId == braritoPlusSubscriptionId);
            if (subscriptionProduct != null)
            {
                // The detail view receives the whole product as its parameter, not just the id.
                OrchestrationService.ViewShow("brarito_plus_offer_detail_view", subscriptionProduct);
            }
            else
            {
                LogHelper.Instance.Log("Error: unable to find Brarito+ product with id = " + braritoPlusSubscriptionId);
            }
        }

        private static void TermsButtonCommand_Execute()
        {
            AnalyticsService?.AddButtonPressEvent("BraritoPlusOfferSelectionTermsButton");

            HelpViewController.ShowBraritoPlus();
        }

        private static void BackButtonCommand_Execute()
        {
            AnalyticsService?.AddButtonPressEvent("BraritoPlusOfferSelectionBackButton");

            OrchestrationService.ViewGoBack("BraritoPlusOfferSelectionView Back Button");
        }

        private static void ConfigureTextAndButtons(BraritoPlusOfferSelectionViewModel braritoPlusOfferSelectionViewModel)
        {
            if (braritoPlusOfferSelectionViewModel != null)
            {
                // The culture is set before any Resources property is read, so every text below
                // comes from the current UI language.
                OrchestrationService.SetCurrentUICulture();

                braritoPlusOfferSelectionViewModel.BackButtonText = Resources.back_button.ToUpper();
                braritoPlusOfferSelectionViewModel.TermsButtonText = Resources.brarito_plus_offer_selection_terms_button;
                braritoPlusOfferSelectionViewModel.LegalText = Resources.brarito_plus_offer_selection_legal_text;

                braritoPlusOfferSelectionViewModel.Tier1TitleText = Resources.brarito_plus_offer_selection_tier1_title;
                braritoPlusOfferSelectionViewModel.Tier1SubtitleText = Resources.brarito_plus_offer_selection_tier1_subtitle;
                braritoPlusOfferSelectionViewModel.Tier1Bullet1Text = Resources.brarito_plus_offer_selection_tier1_bullet1;
                braritoPlusOfferSelectionViewModel.Tier1Bullet2Text = Resources.brarito_plus_offer_selection_tier1_bullet2;

                braritoPlusOfferSelectionViewModel.Tier2TitleText = Resources.brarito_plus_offer_selection_tier2_title;
                braritoPlusOfferSelectionViewModel.Tier2SubtitleText = Resources.brarito_plus_offer_selection_tier2_subtitle;
                braritoPlusOfferSelectionViewModel.Tier2Bullet1Text = Resources.brarito_plus_offer_selection_tier2_bullet1;
                braritoPlusOfferSelectionViewModel.Tier2Bullet2Text = Resources.brarito_plus_offer_selection_tier2_bullet2;
                braritoPlusOfferSelectionViewModel.Tier2Bullet3Text = Resources.brarito_plus_offer_selection_tier2_bullet3;

                // Both tier buttons show the same resource text; the tiers are told apart only by
                // their commands.
                braritoPlusOfferSelectionViewModel.Tier1AcceptButtonText = Resources.brarito_plus_offer_selection_view_details_button_text;
                braritoPlusOfferSelectionViewModel.Tier2AcceptButtonText = Resources.brarito_plus_offer_selection_view_details_button_text;

                // The QR code display URL resource is put into the format placeholder of the
                // not-ready-yet template.
                braritoPlusOfferSelectionViewModel.NotReadyYetText = string.Format(Resources.brarito_plus_offer_selection_not_ready_yet_text, Resources.brarito_plus_qr_code_disiplay_url);
                braritoPlusOfferSelectionViewModel.ScanQRCodeButtonText = Resources.brarito_plus_scan_qr_code_text;

                // Box art comes from the data service's product list for the New filter, movies
                // and general titles, sorted by popularity; when the service is missing or returns
                // null, no BoxArt property is set.
                List<IKioskProduct> kioskProducts = null;
                ServiceLocator.Instance.GetService<IDataService>()?.GetProducts(BrowseViewFilter.New, TitleFamily.Movies, TitleType.General, BrowseSort.Popular, null, null, null, null, false, null, null, out kioskProducts);
                if (kioskProducts != null)
                {
                    var itemNo = 1;
                    // At most nine products are used, and itemNo counts from 1 in the order the
                    // products came back.
                    foreach (var kioskProduct in kioskProducts.Take(9))
                    {
                        // Each image is set by reflection on a property named BoxArt plus the
                        // number, and a name with no such property is skipped by the
                        // null-conditional. For example, with 4 products BoxArt1 to BoxArt4 are
                        // set and BoxArt5 to BoxArt9 keep their defaults.
                        braritoPlusOfferSelectionViewModel.GetType().GetProperty(string.Format("BoxArt{0}", itemNo++))?.SetValue(braritoPlusOfferSelectionViewModel, OrchestrationService.GetProductBitmapImage(kioskProduct), null);
                    }
                }
            }
        }
    }
}
