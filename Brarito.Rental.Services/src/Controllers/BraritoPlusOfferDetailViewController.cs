/*
 * Sets up the detail screen for a subscription offer. Configuring pauses the idle timer and builds
 * a view model holding the product. It then sets texts, box art and three routed commands, assigns
 * the view model as DataContext and restarts the idle timer. Whether the subscription is already
 * in the current cart decides both the button texts at setup and what Accept does later. Accept
 * either goes back to the bag, starts sign-up for a logged-in session, or opens the
 * sign-in/sign-up dialog. Back and Terms record analytics, then go back or show the help for the
 * offer.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.Rental.Model;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.UI;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Brarito.Rental.Services.Controllers
{
    public class BraritoPlusOfferDetailViewController : BaseViewController
    {
        /// <summary>
        /// The product may be null; the product-based texts are then skipped, and Accept only logs
        /// an error.
        /// </summary>
        public static void ConfigureBraritoPlusOfferDetailView(IBraritoPlusSubscriptionProduct braritoPlusSubscriptionProduct)
        {
            FrameworkElement viewUserControl = GetViewUserControl();
            if (viewUserControl != null)
            {
                // The idle timer is stopped while the view model is built and restarted only after
                // the DataContext is assigned.
                StopIdleTimer();

                BraritoPlusOfferDetailViewModel braritoPlusOfferDetailViewModel = new BraritoPlusOfferDetailViewModel();

                // Assigned before ConfigureTextAndButtons because both the cart check and the text
                // copy read it from the view model.
                braritoPlusOfferDetailViewModel.BraritoPlusSubscriptionProduct = braritoPlusSubscriptionProduct;

                ConfigureTextAndButtons(braritoPlusOfferDetailViewModel);

                ConfigureActions(braritoPlusOfferDetailViewModel);

                viewUserControl.DataContext = braritoPlusOfferDetailViewModel;

                StartIdleTimer(false);
            }
        }

        private static void ConfigureActions(BraritoPlusOfferDetailViewModel braritoPlusOfferDetailViewModel)
        {
            if (braritoPlusOfferDetailViewModel != null)
            {
                // Each command is registered through DynamicRouting with null as its third
                // argument and calls the matching static handler.
                braritoPlusOfferDetailViewModel.BackButtonCommand = DynamicRouting.RegisterRoutedCommand(
                    new DynamicRoutedCommand(),
                    () => BackButtonCommand_Execute(),
                    null);

                braritoPlusOfferDetailViewModel.TermsButtonCommand = DynamicRouting.RegisterRoutedCommand(
                    new DynamicRoutedCommand(),
                    () => TermsButtonCommand_Execute(),
                    null);

                braritoPlusOfferDetailViewModel.AcceptButtonCommand = DynamicRouting.RegisterRoutedCommand(
                    new DynamicRoutedCommand(),
                    () => AcceptButtonCommand_Execute(),
                    null);
            }
        }

        /// <summary>
        /// The view model is fetched again via GetViewModel rather than captured, so the handler
        /// acts on the current view's model.
        /// </summary>
        private static void AcceptButtonCommand_Execute()
        {
            BraritoPlusOfferDetailViewModel viewModel = GetViewModel<BraritoPlusOfferDetailViewModel>();
            // When the subscription is already in the cart, Accept acts as a view-in-bag button,
            // logs a different event name and goes back.
            if (ProductAlreadyInTheCart(viewModel))
            {
                AnalyticsService?.AddButtonPressEvent("BraritoPlusOfferDetailViewInBagButton");
                ViewGoBackSafe("BraritoPlusOfferDetailView View In Bag Button");
            }
            else
            {
                AnalyticsService?.AddButtonPressEvent("BraritoPlusOfferDetailAcceptButton");
                if (viewModel?.BraritoPlusSubscriptionProduct != null)
                {
                    // Comparing with true treats a missing session or personalization session as
                    // not logged in.
                    if (Session.Session.Instance?.PersonalizationSession?.IsLoggedIn == true)
                    {
                        BraritoPlus.BraritoPlusSignupService.StartBraritoPlusSignup(viewModel?.BraritoPlusSubscriptionProduct);
                    }
                    else
                    {
                        PersonalizationFunctions.ShowBraritoPlusSignInSignUpDialog(viewModel?.BraritoPlusSubscriptionProduct);
                    }
                }
                else
                {
                    // Nothing is navigated in this case; only the log entry is written.
                    LogHelper.Instance.Log("Error in BraritoPlusOfferDetailViewController.AcceptButtonCommand_Execute.  Missiing BraritoPlusSubscriptionProduct");
                }
            }
        }

        private static void TermsButtonCommand_Execute()
        {
            AnalyticsService?.AddButtonPressEvent("BraritoPlusOfferDetailTermsButton");
            HelpViewController.ShowBraritoPlus();
        }

        private static void BackButtonCommand_Execute()
        {
            AnalyticsService?.AddButtonPressEvent("BraritoPlusOfferDetailBackButton");
            ViewGoBack("BraritoPlusOfferDetailView Back Button");
        }

        /// <summary>
        /// Returns false when the cart service or current cart is missing, because a null result
        /// fails the == true test.
        /// </summary>
        private static bool ProductAlreadyInTheCart(BraritoPlusOfferDetailViewModel braritoPlusOfferDetailViewModel)
        {
            IRentalShoppingCart rentalShoppingCart = RentalShoppingCartService?.CurrentRentalShoppingCart;
            return rentalShoppingCart?.HasSubscriptionItem(braritoPlusOfferDetailViewModel?.BraritoPlusSubscriptionProduct) == true;
        }

        private static void ConfigureTextAndButtons(BraritoPlusOfferDetailViewModel braritoPlusOfferDetailViewModel)
        {
            if (braritoPlusOfferDetailViewModel != null)
            {
                braritoPlusOfferDetailViewModel.BackButtonText = Resources.back_uppercase_button;
                // The cart is queried anew for each of these three settings; in the cart, Back is
                // hidden and Accept shows the already-in-cart text and legal text.
                braritoPlusOfferDetailViewModel.BackButtonVisibility = ProductAlreadyInTheCart(braritoPlusOfferDetailViewModel) ? Visibility.Collapsed : Visibility.Visible;
                braritoPlusOfferDetailViewModel.TermsButtonText = Resources.brarito_plus_offer_detail_view_terms_button_text;
                braritoPlusOfferDetailViewModel.AcceptButtonText = ProductAlreadyInTheCart(braritoPlusOfferDetailViewModel) ? Resources.brarito_plus_offer_accept_button_text_already_in_cart : Resources.brarito_plus_offer_detail_view_accept_button_text;
                braritoPlusOfferDetailViewModel.AcceptButtonLegalText = ProductAlreadyInTheCart(braritoPlusOfferDetailViewModel) ? Resources.brarito_plus_offer_detail_view_accept_button_legal_text_already_in_cart : Resources.brarito_plus_offer_detail_view_accept_button_legal_text;
                braritoPlusOfferDetailViewModel.BoxArtHeaderText = Resources.brarito_plus_offer_detail_view_boxart_title_text;

                // Every slot is collapsed first so slots without a product stay hidden; with four
                // products BoxArt1 to BoxArt4 become visible and 5 to 7 stay collapsed.
                int maxBoxArt = 7;
                for (int i = 1; i <= maxBoxArt; i++)
                {
                    braritoPlusOfferDetailViewModel.GetType().GetProperty($"BoxArt{i}Visibility")?.SetValue(braritoPlusOfferDetailViewModel, Visibility.Collapsed);
                }

                List<IKioskProduct> products = null;
                // Same query as the lead-generation screen: new-inventory movies sorted
                // alphabetically.
                ServiceLocator.Instance.GetService<IDataService>()?.GetProducts(BrowseViewFilter.NewStoreInventoryProducts, TitleFamily.Movie, TitleType.Any, BrowseSort.Alphabetical, null, null, null, null, false, null, null, out products, null, null);
                if (products != null)
                {
                    int count = 1;
                    foreach (IKioskProduct kioskProduct in products.Take(maxBoxArt))
                    {
                        braritoPlusOfferDetailViewModel.GetType().GetProperty($"BoxArt{count}")?.SetValue(braritoPlusOfferDetailViewModel, GetProductBitmapImage(kioskProduct));
                        braritoPlusOfferDetailViewModel.GetType().GetProperty($"BoxArt{count}Visibility")?.SetValue(braritoPlusOfferDetailViewModel, Visibility.Visible);

                        // Incremented only after both the image and the visibility of the current
                        // slot are set.
                        count++;
                    }
                }

                // Product fields are copied straight into the view model; without a product these
                // texts keep their defaults.
                if (braritoPlusOfferDetailViewModel.BraritoPlusSubscriptionProduct != null)
                {
                    braritoPlusOfferDetailViewModel.MainStackPanelMargin = braritoPlusOfferDetailViewModel.BraritoPlusSubscriptionProduct.MainStackPanelMargin;
                    braritoPlusOfferDetailViewModel.TitleText = braritoPlusOfferDetailViewModel.BraritoPlusSubscriptionProduct.TitleText;
                    braritoPlusOfferDetailViewModel.SubtitleText = braritoPlusOfferDetailViewModel.BraritoPlusSubscriptionProduct.SubtitleText;
                    braritoPlusOfferDetailViewModel.LegalText = braritoPlusOfferDetailViewModel.BraritoPlusSubscriptionProduct.LegalText;
                    braritoPlusOfferDetailViewModel.Benefit1HeaderText = braritoPlusOfferDetailViewModel.BraritoPlusSubscriptionProduct.Benefit1Header;
                    braritoPlusOfferDetailViewModel.Benefit1DetailText = braritoPlusOfferDetailViewModel.BraritoPlusSubscriptionProduct.Benefit1Detail;
                    braritoPlusOfferDetailViewModel.Benefit2HeaderText = braritoPlusOfferDetailViewModel.BraritoPlusSubscriptionProduct.Benefit2Header;
                    braritoPlusOfferDetailViewModel.Benefit2DetailText = braritoPlusOfferDetailViewModel.BraritoPlusSubscriptionProduct.Benefit2Detail;
                    // Benefit 3 is shown only when its header is non-empty; its texts are still
                    // copied either way.
                    braritoPlusOfferDetailViewModel.Benefit3Visibility = !string.IsNullOrEmpty(braritoPlusOfferDetailViewModel.BraritoPlusSubscriptionProduct.Benefit3Header) ? Visibility.Visible : Visibility.Collapsed;
                    braritoPlusOfferDetailViewModel.Benefit3HeaderText = braritoPlusOfferDetailViewModel.BraritoPlusSubscriptionProduct.Benefit3Header;
                    braritoPlusOfferDetailViewModel.Benefit3DetailText = braritoPlusOfferDetailViewModel.BraritoPlusSubscriptionProduct.Benefit3Detail;
                    // The top and bottom box art areas are switched independently by the product's
                    // two flags.
                    braritoPlusOfferDetailViewModel.BottomBoxArtDisplayVisibility = braritoPlusOfferDetailViewModel.BraritoPlusSubscriptionProduct.ShowBottomBoxArtDisplay ? Visibility.Visible : Visibility.Collapsed;
                    braritoPlusOfferDetailViewModel.TopBoxArtDisplayVisibility = braritoPlusOfferDetailViewModel.BraritoPlusSubscriptionProduct.ShowTopBoxArtDisplay ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }
    }
}
