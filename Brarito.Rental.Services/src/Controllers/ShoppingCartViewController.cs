/*
 * Builds and drives the kiosk shopping cart screen. ConfigureShoppingCartView makes a fresh view
 * model and fills its header, pricing, promo and loyalty text. It wires the button handlers,
 * builds one row per cart item and hooks text-to-speech, then sets the model as the view's
 * DataContext and starts the idle timer. Loyalty point estimates return through two callbacks that
 * patch cart points records and rows on whatever model the view holds then, under the same static
 * lock used while building. Button handlers record analytics and open other views by name, and Pay
 * runs promotion checks before checkout or the in-cart offer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Newtonsoft.Json;
using Brarito.Core;
using Brarito.HardwareServices.Proxy.ComponentModel;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.ComponentModel.UserControls;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Analytics;
using Brarito.Rental.Model.AudienceSegment;
using Brarito.Rental.Model.Browse;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.Gift;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Loyalty;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.Model.Pricing;
using Brarito.Rental.Model.Profile;
using Brarito.Rental.Model.Promotion;
using Brarito.Rental.Model.Receipts;
using Brarito.Rental.Model.Session;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Services.Configuration;
using Brarito.Rental.Services.KioskProduct;
using Brarito.Rental.Services.Loyalty;
using Brarito.Rental.Services.Session;
using Brarito.Rental.UI;
using Brarito.Rental.UI.Helpers;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.UI.Resources;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.Services.Controllers
{
    /// <summary> Shopping cart view controller. </summary>
    public class ShoppingCartViewController : BaseLoyaltyController
    {
        /// <summary>
        /// The name the view is shown by.
        /// </summary>
        public const string ViewName = "shopping_cart_view";

        /// <summary>
        /// Static lock shared by ConfigureShoppingCartView and both estimate callbacks.
        /// Configuration builds the row list and loyalty text inside it, and each callback edits
        /// cart points records and rows inside it. A callback therefore cannot patch rows while the
        /// row list is being replaced.
        /// </summary>
        private static readonly object _syncObject = new object();

        /// <summary> Configure shopping cart view. </summary>
        public static void ConfigureShoppingCartView()
        {
            // GetViewUserControl comes from the base controller. When it returns null the whole
            // method does nothing: no view model is built, no estimates are requested and the idle
            // timer is not started.
            var shoppingCartView = GetViewUserControl();

            if (shoppingCartView != null)
            {
                // Clear any item added from getting to this view.
                if (BrowseState != null)
                {
                    BrowseState.ItemAddedFromView = null;
                }

                // Resets the application idle timeout on every configuration. The named idle timer
                // is started separately at the end of this method.
                OrchestrationService.ResetApplicationIdleTimerTimeout();

                // A new view model is built on every configuration instead of reusing the view's
                // current DataContext, so the handlers wired in ConfigureCommands attach to this
                // instance only. The estimate callbacks and text-to-speech look up whichever model
                // is the view's DataContext at the time they run.
                var shoppingCartViewModel = new ShoppingCartViewModel();

                // Remove any "accepted" multi disc title off this screen.
                if (RentalShoppingCartService?.CurrentRentalShoppingCart != null)
                {
                    // Both removals are keyed by the cart's ShoppingSessionId and run before the
                    // estimates and the row build. Totals, texts and rows are therefore computed
                    // for the cart after the multi-disc discs and the promo offer are gone.
                    RentalShoppingCartService
                        .RemoveMultiDiscDiscsFromRentalShoppingCart(RentalShoppingCartService
                            .CurrentRentalShoppingCart.ShoppingSessionId);
                    RentalShoppingCartService.RemovePromoOfferFromCart(RentalShoppingCartService
                        .CurrentRentalShoppingCart.ShoppingSessionId, false);
                }

                // If the customer is logged in then get estimate accrued points and estimate redemption points
                if (PersonalizationFunctions.IsLoyaltySignedIn &&
                    RentalShoppingCartService?.CurrentRentalShoppingCart?.TitleItems?.Any() == true)
                {
                    // Estimates are requested only for a signed-in loyalty member whose cart holds
                    // at least one title item; a null service, cart or TitleItems list makes the
                    // comparison with true fail. Results come back through the two Process
                    // callbacks below. Until a record arrives, PopulateDisplayCheckoutProductModel
                    // shows the retrieving-points text for each title row.
                    GetEstimateAccruedPoints(ProcessEstimateAccruedPointsResult);
                    GetEstimateRedemptionPoints(ProcessEstimateRedemptionPointsResult);
                }

                // Holding the lock keeps an estimate callback, which takes the same lock, from
                // updating points records or rows in the middle of this build.
                // ConfigureTextAndVisibility reads only the cart and session. ConfigureTTS only
                // stores a factory.
                lock (_syncObject)
                {
                    ConfigureTextAndVisibility(shoppingCartViewModel);
                    ConfigureCommands(shoppingCartViewModel);
                    ConfigureShoppingCartDisplay(shoppingCartViewModel);
                    ConfigureTTS(shoppingCartViewModel);
                }

                // Bindings, GetShoppingCartViewModelFromView and therefore later estimate
                // callbacks and text-to-speech see the new model only from this assignment on.
                shoppingCartView.DataContext = shoppingCartViewModel;

                // Makes WPF re-query CanExecute on all commands. Command-bound buttons then
                // reflect the new view model's state without waiting for the next input event.
                CommandManager.InvalidateRequerySuggested();

                // The timer is looked up by the name idle_timer on each configuration. A missing
                // service or timer simply skips starting it.
                var idleTimer = IdleTimerService?.GetIdleTimer("idle_timer");

                idleTimer?.Start();
            }
        }

        /// <summary>
        /// Callback for the accrued-points estimate. On success, each product estimate is matched
        /// to the first cart title item with the same ProductId. Estimates for products not in the
        /// cart are ignored, and when two cart items share a ProductId only the first gets the
        /// value. On a null or failed result, the loyalty session is logged out and every points
        /// record is cleared. Either way, UpdateLoyaltyStatus then refreshes the bag-level points
        /// area.
        /// </summary>
        private static void ProcessEstimateAccruedPointsResult(IEstimatePointsAccruedResult estimatePointsAccruedResult)
        {
            // Fetched before taking the lock; it reads the view's DataContext through the
            // dispatcher. When no view or no ShoppingCartViewModel is found, nothing below runs,
            // not even the logout on failure.
            var shoppingCartViewModel = GetShoppingCartViewModelFromView();

            lock (_syncObject)
            {

                if (shoppingCartViewModel != null)
                {
                    if (estimatePointsAccruedResult != null && estimatePointsAccruedResult.Success)
                    {
                        var rentalShoppingCartTitleItems = RentalShoppingCartService?.CurrentRentalShoppingCart.TitleItems;

                        foreach (var productEstimatedPointsAccrued in estimatePointsAccruedResult.ProductEstimatedPointsAccruedList)
                        {
                            var rentalShoppingCartItem = rentalShoppingCartTitleItems?.FirstOrDefault(x=>x.ProductId == productEstimatedPointsAccrued.ProductId);
                            
                            if (rentalShoppingCartItem != null)
                            {
                                // Create point record if it does not already exist.
                                if (rentalShoppingCartItem.LoyaltyPointsRecord == null)
                                {
                                    // A new record is built for the item and then filled by Clone
                                    // from the estimate's record. Whichever estimate arrives first
                                    // seeds the record with every field that Clone copies.
                                    rentalShoppingCartItem.LoyaltyPointsRecord = new LoyaltyPointsRecord(rentalShoppingCartItem);
                                    rentalShoppingCartItem.LoyaltyPointsRecord.Clone(productEstimatedPointsAccrued.LoyaltyPointsRecord);
                                }
                                // Update points record if it already exists.
                                else
                                {
                                    // An existing record keeps its other fields, such as
                                    // PointsToRedeem from the redemption estimate and the
                                    // ToBeRedeemed choice from the use-points toggle. Only
                                    // PointsToBeEarned is overwritten.
                                    rentalShoppingCartItem.LoyaltyPointsRecord.PointsToBeEarned = productEstimatedPointsAccrued.LoyaltyPointsRecord.PointsToBeEarned;
                                }

                                // Rows are matched by reference to the cart item stored in Data.
                                // Only a row built from this exact item object is refreshed; a row
                                // whose Data is a different object for the same product is not.
                                var displayCheckoutProductModel = shoppingCartViewModel.DisplayProductModels.FirstOrDefault(x=>x.Data == rentalShoppingCartItem);

                                if (displayCheckoutProductModel != null)
                                {
                                    // Re-runs the whole row fill. The earned-points text switches
                                    // from the retrieving message to the earning message, or to
                                    // nothing when PointsToBeEarned is 0.
                                    PopulateDisplayCheckoutProductModel(displayCheckoutProductModel, shoppingCartViewModel);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Clear any loyalty customer sign in/out.
                        Session.Session.Instance?.PersonalizationSession?.LogOutLoyaltySession();

                        // Clear points row out of loyalty point records.
                        RentalShoppingCartService?.CurrentRentalShoppingCart.ClearAllLoyaltyPointsRecords();
                    }

                    // Runs after both outcomes. On success it shows the new total estimate and
                    // balance. After a failure it reflects the logged-out session and the cleared
                    // records.
                    UpdateLoyaltyStatus(shoppingCartViewModel, RentalShoppingCartService?.CurrentRentalShoppingCart);
                }
            }
        }

        /// <summary>
        /// Callback for the redemption estimate. It follows the same steps as
        /// ProcessEstimateAccruedPointsResult but fills PointsToRedeem, which the use-points toggle
        /// and UpdateLoyaltyStatus compare against the member's balance.
        /// </summary>
        private static void ProcessEstimateRedemptionPointsResult(IEstimateRedemptionPointsResult estimateRedemptionPointsResult)
        {
            var shoppingCartViewModel = GetShoppingCartViewModelFromView();

            lock (_syncObject)
            {

                if (shoppingCartViewModel != null)
                {
                    // A failed or null redemption result also logs the member out and clears every
                    // record. Accrued-points values already applied by the other callback are lost
                    // with it.
                    if (estimateRedemptionPointsResult != null && estimateRedemptionPointsResult.Success)
                    {
                        var rentalShoppingCartTitleItems = RentalShoppingCartService?.CurrentRentalShoppingCart.TitleItems;

                        foreach (var productEstimatedRedemptionPoints in estimateRedemptionPointsResult.ProductEstimatedRedemptionPointsList)
                        {
                            var rentalShoppingCartItem = rentalShoppingCartTitleItems?.FirstOrDefault(x => x.ProductId == productEstimatedRedemptionPoints.ProductId);

                            if (rentalShoppingCartItem != null)
                            {
                                // Create point record if it does not already exist.
                                if (rentalShoppingCartItem.LoyaltyPointsRecord == null)
                                {
                                    rentalShoppingCartItem.LoyaltyPointsRecord = new LoyaltyPointsRecord(rentalShoppingCartItem);
                                    rentalShoppingCartItem.LoyaltyPointsRecord.Clone(productEstimatedRedemptionPoints.LoyaltyPointsRecord);
                                }
                                // Update points record if it already exists.
                                else
                                {
                                    // Only PointsToRedeem is copied onto an existing record, so
                                    // PointsToBeEarned from the accrued estimate and the
                                    // ToBeRedeemed choice survive.
                                    rentalShoppingCartItem.LoyaltyPointsRecord.PointsToRedeem =
                                        productEstimatedRedemptionPoints.LoyaltyPointsRecord.PointsToRedeem;
                                }

                                var displayCheckoutProductModel = shoppingCartViewModel.DisplayProductModels.FirstOrDefault(x=>x.Data == rentalShoppingCartItem);

                                if (displayCheckoutProductModel != null)
                                {
                                    // Refreshing the row lets a record marked ToBeRedeemed show
                                    // the redeeming text on its third description line with the
                                    // new PointsToRedeem.
                                    PopulateDisplayCheckoutProductModel(displayCheckoutProductModel, shoppingCartViewModel);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Clear any loyalty customer sign in/out.
                        Session.Session.Instance?.PersonalizationSession?.LogOutLoyaltySession();

                        // Clear points row out of loyalty point records.
                        RentalShoppingCartService?.CurrentRentalShoppingCart.ClearAllLoyaltyPointsRecords();
                    }

                    UpdateLoyaltyStatus(shoppingCartViewModel, RentalShoppingCartService?.CurrentRentalShoppingCart);
                }
            }
        }

        /// <summary>
        /// Sets the add-movie button and the ADA spacer, then replaces the whole row list. Rows are
        /// never updated in place here.
        /// </summary>
        private static void ConfigureShoppingCartDisplay(ShoppingCartViewModel shoppingCartViewModel)
        {
            // The add-movie button shows only outside ADA mode and only when the cart is known not
            // to be full. A missing cart service counts as full through the ?? true fallback.
            shoppingCartViewModel.AddMovieButtonVisibility = !IsADAMode &&
                                                             !(RentalShoppingCartService?.CurrentRentalShoppingCart.IsFull ?? true)
                ? Visibility.Visible
                : Visibility.Collapsed;
            // In ADA mode the spacer is shown and the add-movie button hidden;
            // ConfigureTextAndVisibility shows the update-bag button for the same mode.
            shoppingCartViewModel.ADASpacerVisibility = IsADAMode ? Visibility.Visible : Visibility.Collapsed;
            shoppingCartViewModel.DisplayProductModels = CreateDisplayProductModelsFromCartItems(shoppingCartViewModel);
        }

        /// <summary>
        /// Builds one row per cart item that resolves to a product, keeping cart order. A title
        /// item's product comes from the data service by ProductId, and a subscription item uses
        /// its own SubscriptionProduct. Items of neither kind, or whose product is null, get no
        /// row. A null cart or a missing data service gives an empty list, so the bag shows no
        /// rows.
        /// </summary>
        private static List<DisplayCheckoutProductModel> CreateDisplayProductModelsFromCartItems(
            ShoppingCartViewModel shoppingCartViewModel)
        {
            var shoppingCartItemDisplayProductModels = new List<DisplayCheckoutProductModel>();
            var shoppingCart = RentalShoppingCartService?.CurrentRentalShoppingCart;
            // The data service is resolved on each call from the service locator. Its absence is
            // handled by the null check below, not by an exception.
            var dataService = ServiceLocator.Instance.GetService<IDataService>();

            if (shoppingCart != null && dataService != null)
            {
                // Creating IKioskProduct. Will be used by both scenarios (item is a Title or Subscription)
                foreach (var shoppingCartItem in shoppingCart.Items)
                {
                    IKioskProduct kioskProduct = null;
                    var shoppingCartTitleItem = shoppingCartItem as IRentalShoppingCartTitleItem;
                    var shoppingCartSubscriptionItem = shoppingCartItem as IRentalShoppingCartSubscriptionItem;
                    if (shoppingCartTitleItem != null)
                    {
                        // The second argument here is true, while the lookup in
                        // PopulateDisplayCheckoutProductModel passes false; both use the same
                        // ProductId.
                        dataService.GetProduct(shoppingCartTitleItem.ProductId, true, out kioskProduct);
                    }
                    else if (shoppingCartSubscriptionItem != null)
                    {
                        kioskProduct = shoppingCartSubscriptionItem.SubscriptionProduct;
                    }

                    if (kioskProduct != null)
                    {
                        // Prepare a product model for all possible entry scenarios
                        var displayCheckoutProductModel = new DisplayCheckoutProductModel
                        {
                            Name = kioskProduct.ProductName,
                            Data = shoppingCartItem,
                            Image = OrchestrationService.GetProductBitmapImage(kioskProduct),
                        };
                        // Data holds the cart item itself, which is how the estimate callbacks and
                        // RemoveItemFromShoppingCart find it later. The fill step reads the item
                        // back from Data.
                        PopulateDisplayCheckoutProductModel(displayCheckoutProductModel, shoppingCartViewModel);

                        // Add model entry to UI model
                        shoppingCartItemDisplayProductModels.Add(displayCheckoutProductModel);
                    }
                }
            }

            return shoppingCartItemDisplayProductModels;
        }

        /// <summary>
        /// Fills a row's text and visibilities from its cart item. Title items get price, rental
        /// length, multi-disc and loyalty lines. Only Brarito+ subscription items are filled among
        /// subscriptions. Rows of other subscription types keep only what ConfigureForCheckout has
        /// not set.
        /// </summary>
        private static void PopulateDisplayCheckoutProductModel(
            DisplayCheckoutProductModel displayCheckoutProductModel,
            ShoppingCartViewModel shoppingCartViewModel)
        {
            // Both casts use ?., so a null row leaves both null and the method does nothing. A row
            // whose Data is neither kind is also left untouched.
            var shoppingCartTitleItem = displayCheckoutProductModel?.Data as IRentalShoppingCartTitleItem;
            var shoppingCartSubscriptionItem = displayCheckoutProductModel?.Data as IRentalShoppingCartSubscriptionItem;
            // Scenario 1 : Movie title product 
            if (shoppingCartTitleItem != null)
            {
                // Any field that ConfigureForCheckout sets and that is also assigned below ends up
                // with the value assigned below.
                displayCheckoutProductModel.ConfigureForCheckout();
                var dataService = ServiceLocator.Instance.GetService<IDataService>();
                IKioskProduct kioskProduct = null;


                // The product is looked up again by ProductId every time the row is filled,
                // including from the estimate callbacks. The cast to ITitleProduct yields null for
                // other product types.
                dataService.GetProduct(shoppingCartTitleItem.ProductId, false, out kioskProduct);

                var title = kioskProduct as ITitleProduct;

                // Apply title name
                displayCheckoutProductModel.ProductTitleText = BrowseFunctions.GetProductDisplayName(title);

                // Set up multi-disc messaging
                var multiDiscProduct = title as MDVProduct;

                // MDVProduct rows show the disc count twice. For example, a product with 3
                // TitleProducts gives a count text of an opening bracket, 3, the all-caps discs
                // text, a closing bracket and two asterisks, plus a vend text of 3 followed by the
                // disc_vend text. Other titles collapse the field and null both texts.
                displayCheckoutProductModel.MDVFieldVisibility = multiDiscProduct != null ? Visibility.Visible : Visibility.Collapsed;
                displayCheckoutProductModel.MDVNumberOfDiscsText = multiDiscProduct != null ? $"({multiDiscProduct.TitleProducts.Count} {Resources.multi_disc_vend_discs_text_all_caps})**" : null;
                displayCheckoutProductModel.MDVDiscVendText = multiDiscProduct != null ? $"{multiDiscProduct.TitleProducts.Count} {Resources.disc_vend}" : null;

                // Set product type text
                TitleTypeProperties.Properties.TryGetValue(title.TitleType, out TitleTypeProperty properties);
                // When the title type has no entry in TitleTypeProperties, properties stays null
                // and the text becomes just a space, a dash and a space.
                var productTypeText = $" - {properties?.GetName(Resources.ResourceManager)}";

                displayCheckoutProductModel.ProductTypeText = productTypeText;

                // Create product cart rental price and pricing
                var rentalCartPriceText = "???";

                // The initial placeholder is always replaced by one of the two branches. Purchases
                // show only the purchase text. Rentals show the night count and the extra-night
                // price, with InitialDays defaulting to 1 without a pricing record. For example,
                // InitialDays 2 and ExtraNight 1.75 give the night_rental text for 2, a bar, then
                // the extra_night text and 1.75 in currency format.
                if (shoppingCartTitleItem.Action == RentalShoppingCartItemAction.PURCHASE)
                {
                    rentalCartPriceText = Resources.cart_purchase;
                }
                else
                {
                    var rentalLengthText = string.Format(Resources.night_rental, shoppingCartTitleItem.PricingRecord?.InitialDays ?? 1);
                    var extraNightText = $"{Resources.extra_night} {shoppingCartTitleItem.PricingRecord.ExtraNight:C}";

                    rentalCartPriceText = $"{rentalLengthText} | {extraNightText}";
                }

                // Describe any points that will be earned or redeemed.
                string pointsEarnedText = null;
                string pointsRedeemedText = null;

                // Points text appears only for a signed-in loyalty member. A missing record or a
                // null PointsToBeEarned shows the retrieving message until a callback refills the
                // row. Zero points show nothing, and any other value shows the earning text. A
                // record marked ToBeRedeemed fills the third line with PointsToRedeem instead and
                // adds no points to the second.
                if (PersonalizationFunctions.IsLoyaltySignedIn)
                {
                    if (shoppingCartTitleItem.LoyaltyPointsRecord != null)
                    {
                        if (!shoppingCartTitleItem.LoyaltyPointsRecord.ToBeRedeemed)
                        {
                            if (shoppingCartTitleItem.LoyaltyPointsRecord.PointsToBeEarned == null)
                            {
                                pointsEarnedText = Resources.loyalty_retrieving_points;
                            }
                            else if (shoppingCartTitleItem.LoyaltyPointsRecord.PointsToBeEarned != 0)
                            {
                                pointsEarnedText = string.Format(Resources.loyalty_earning_points, shoppingCartTitleItem.LoyaltyPointsRecord.PointsToBeEarned);
                            }
                        }
                        else
                        {
                            pointsRedeemedText = string.Format(Resources.loyalty_redeeming_points, shoppingCartTitleItem.LoyaltyPointsRecord.PointsToRedeem);
                        }
                    }
                    else
                    {
                        pointsEarnedText = Resources.loyalty_retrieving_points;
                    }
                }

                // Earned-points text is appended to the price text with no separator added here,
                // so any spacing must come from the resource strings. The third line collapses
                // whenever it holds no redeeming text.
                displayCheckoutProductModel.ProductDescriptionLine2Text = $"{rentalCartPriceText}{pointsEarnedText}";
                displayCheckoutProductModel.ProductDescriptionLine3Text = pointsRedeemedText;
                displayCheckoutProductModel.ProductDescriptionLine3TextVisibility = string.IsNullOrEmpty(displayCheckoutProductModel.ProductDescriptionLine3Text) ? Visibility.Collapsed : Visibility.Visible;

                // Set product cart price
                displayCheckoutProductModel.ProductCartPriceText = $"{shoppingCartTitleItem.Price:C}";

                displayCheckoutProductModel.RemoveButtonText = Resources.shopping_cart_remove_button_text;

                // Configure cancel buttons' visibilities
                displayCheckoutProductModel.TopCancelButtonVisibility = BaseViewController.IsADAMode ? Visibility.Collapsed : Visibility.Visible;
                // Cancel button position follows ADA mode: top outside it, bottom inside it, never
                // both at once.
                displayCheckoutProductModel.BottomCancelButtonVisibility = BaseViewController.IsADAMode ? Visibility.Visible : Visibility.Collapsed;

                // Configure Movies Only label.
                displayCheckoutProductModel.BraritoPlusMovieInfoVisibility =
                    Configuration.Configuration.Instance.KioskSession.MarketingGeneral.EnableBraritoPlusRedemption &&
                    HasActiveBraritoPlusSubscription &&
                    title != null &&
                    title.IsBraritoPlusEligible
                        ? Visibility.Visible
                        : Visibility.Collapsed;
                // The Brarito+ label needs three things: redemption enabled in config, an active
                // subscription on the session, and a title flagged as eligible.
                displayCheckoutProductModel.BraritoPlusMovieInfoButtonText = Resources.brarito_plus_movie;
                // Every title row shares the view model's single BraritoPlusInfoCommand. If the
                // view model or its command is null, the row gets null and its info button has no
                // command.
                displayCheckoutProductModel.BraritoPlusInfoCommand = shoppingCartViewModel?.BraritoPlusInfoCommand;
            }
            // Scenario 2 : Subscription/Brarito+ Offer product
            else if (shoppingCartSubscriptionItem != null)
            {
                var subscriptionProduct = shoppingCartSubscriptionItem.SubscriptionProduct;
                // Only a BraritoPlus-type subscription that also implements
                // IBraritoPlusSubscriptionProduct is treated as a Brarito+ row.
                var braritoPlusProduct = subscriptionProduct?.SubscriptionType == SubscriptionType.BraritoPlus ? shoppingCartSubscriptionItem.SubscriptionProduct as IBraritoPlusSubscriptionProduct : null;

                if (braritoPlusProduct != null)
                {
                    // Unlike title rows, BraritoPlus rows set no MDV, points or bottom-cancel
                    // fields here. They are the only rows given details button text and
                    // visibility.
                    displayCheckoutProductModel.ConfigureForCheckout();

                    // Apply title name
                    displayCheckoutProductModel.ProductTitleText = Resources.shopping_cart_brarito_plus_text;

                    // Apply description
                    displayCheckoutProductModel.ProductDescriptionLine2Text = braritoPlusProduct.MyBagProductDescription;

                    // Set product cart price
                    displayCheckoutProductModel.ProductCartPriceText = $"{shoppingCartSubscriptionItem.Price:C}";

                    // Configure text for buttons
                    displayCheckoutProductModel.RemoveButtonText = Resources.shopping_cart_remove_button_text;
                    displayCheckoutProductModel.DetailsButtonText = Resources.shopping_cart_details_button_text;

                    // Configure cancel buttons' visibilities
                    displayCheckoutProductModel.TopCancelButtonVisibility = Visibility.Visible;

                    // Show Details button
                    displayCheckoutProductModel.DetailsButtonVisibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// True only when the session, personalization session and BraritoPlus session all exist
        /// and report an active subscription. Any null link gives false.
        /// </summary>
        private static bool HasActiveBraritoPlusSubscription => Session.Session.Instance?.PersonalizationSession?.BraritoPlusSession?.HasActiveSubscription == true;

        /// <summary>
        /// Asks the orchestration service whether shopping_cart_view is the current view. The
        /// terms-and-privacy handler does nothing when it is not.
        /// </summary>
        private static bool IsCurrentViewValid(bool logError = true) => OrchestrationService.IsCurrentViewValid("shopping_cart_view", true);

        /// <summary> Configure commands. </summary>
        /// <param name="shoppingCartViewModel"> The shopping cart view model. </param>
        private static void ConfigureCommands(ShoppingCartViewModel shoppingCartViewModel)
        {
            // Handlers attach to the freshly built view model, so each configuration wires one set
            // of handlers to one instance. Named static methods serve most buttons, and lambdas
            // serve the short actions.
            shoppingCartViewModel.OnBackButtonClicked += ShoppingCartViewModel_OnBackButtonClicked;
            shoppingCartViewModel.OnAddMovieButtonClicked += ShoppingCartViewModel_OnAddMovieButtonClicked;
            shoppingCartViewModel.OnSignInButtonClicked += ShoppingCartViewModel_OnSignInButtonClicked;
            shoppingCartViewModel.OnUsePointsButtonClicked += ShoppingCartViewModel_OnUsePointsButtonClicked;
            shoppingCartViewModel.OnPointsBalanceInfoButtonClicked += ShoppingCartViewModel_OnPointsBalanceInfoButtonClicked;
            shoppingCartViewModel.OnLoaded += ShoppingCartViewModel_OnLoaded;
            shoppingCartViewModel.OnTermsAndPrivacyButtonClicked += () =>
            {
                if (IsCurrentViewValid())
                {
                    BaseViewController.AnalyticsService?.AddButtonPressEvent("ShoppingCartTermsAndPrivacy");
                    HelpViewController.ShowTermsAndConditions();
                }
            };

            // The promo handler is chosen once, at configuration time. With no stored promo codes
            // the button opens the promo keyboard; otherwise it opens the apply-promo list. A code
            // stored after this point changes the button only on the next configuration.
            if ((Session.Session.Instance?.PersonalizationSession?.StoredPromoCodes?.Count ?? 0) == 0)
            {
                shoppingCartViewModel.OnPromoCodeButtonClicked += () =>
                {
                    BaseViewController.AnalyticsService?.AddButtonPressEvent("ShoppingCartAddPromos");
                    // The keyboard accepts up to 31 characters and checks entries with
                    // ValidationServices.IsValidPromoCode. Cancel goes back one view. Continue
                    // passes the typed code to ValidatePromoCode, whose invalid path returns to
                    // this keyboard while it is still on the view stack.
                    OrchestrationService.ViewShow("keyboard_promo_view", new KeyboardInfo
                    {
                        MaxLength = 31,
                        KeyboardText = "",
                        IsValidEntry = ValidationServices.IsValidPromoCode,
                        CancelAction = () =>
                        {
                            OrchestrationService.ViewGoBack("go back", false);
                        },
                        ContinueAction = ValidatePromoCode
                    });
                };
            }
            else
            {
                shoppingCartViewModel.OnPromoCodeButtonClicked += () =>
                {
                    BaseViewController.AnalyticsService?.AddButtonPressEvent("ShoppingCartAddPromos");

                    // The apply-promo view receives ValidatePromoCode as its action, so codes
                    // picked there follow the same valid and invalid unwinding as typed codes.
                    OrchestrationService.ViewShow("apply_promo_view", new ApplyPromoInfo
                                                                         {
                                                                             ApplyPromoCodeAction = ValidatePromoCode
                                                                         });
                };
            }


            // Opens the ADA bag-editing view; ConfigureTextAndVisibility shows this button only in
            // ADA mode.
            shoppingCartViewModel.OnUpdateBagButtonClicked += () =>
            {
                BaseViewController.AnalyticsService?.AddButtonPressEvent("ShoppingCartUpdateBag");

                OrchestrationService.ViewShow("shopping_cart_update_ada_view");
            };
            // Row cancel buttons route to RemoveItemFromShoppingCart, which receives the row model
            // and the command parameter.
            shoppingCartViewModel.OnCancelBrowseItemModel += RemoveItemFromShoppingCart;
            shoppingCartViewModel.OnPayButtonClicked += ShoppingCartViewModel_OnPayButtonClicked;
            shoppingCartViewModel.OnViewOfferDetailsButtonClicked += ShoppingCartViewModel_OnViewOfferDetailsButtonClicked;
            // The info command is registered with routing here, and rows pick it up through
            // BraritoPlusInfoCommand. This is why ConfigureCommands runs before
            // ConfigureShoppingCartDisplay.
            shoppingCartViewModel.BraritoPlusInfoCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(),
                () =>
                {
                    // ProcessWPFHit runs before analytics and navigation, as in the other
                    // touch-driven handlers here.
                    BaseViewController.ProcessWPFHit();
                    BaseViewController.AnalyticsService?.AddButtonPressEvent("ShoppingCartBraritoPlusInfo");

                    OrchestrationService.ViewShow("brarito_plus_info_popup_view");
                }, null);
            shoppingCartViewModel.OnScanBraritoPlusQRCodeButtonClicked += ShoppingCartViewModel_OnScanBraritoPlusQRCodeButtonClicked;
            shoppingCartViewModel.OnViewBraritoPlusOfferButtonClicked += ShoppingCartViewModel_OnViewBraritoPlusOfferButtonClicked;
        }

        /// <summary>
        /// Records the analytics event and opens the BraritoPlus offer selection view by name.
        /// </summary>
        private static void ShoppingCartViewModel_OnViewBraritoPlusOfferButtonClicked()
        {
            BaseViewController.ProcessWPFHit();
            var viewModel = BaseViewController.GetViewModel<ShoppingCartViewModel>();
            BaseViewController.AnalyticsService?.AddButtonPressEvent("ShoppingCartViewBraritoPlusOffer");
            OrchestrationService.ViewShow("brarito_plus_offer_selection_view");
        }

        /// <summary>
        /// Records the press and hands off to BraritoPlusFunctions to show the QR code.
        /// </summary>
        private static void ShoppingCartViewModel_OnScanBraritoPlusQRCodeButtonClicked()
        {
            BaseViewController.ProcessWPFHit();
            BaseViewController.AnalyticsService?.AddButtonPressEvent("ShoppingCartScanBraritoPlusQRCode");
            BraritoPlusFunctions.ShowBraritoPlusQRCode();
        }

        /// <summary>
        /// Runs when the view model raises its loaded event. A promo picked elsewhere and stored as
        /// SelectedPromo is validated here unless the cart already holds a promotion with that
        /// name. For example, SelectedPromo set with no cart promotion triggers validation, while
        /// matching names skip it, so reloading the view does not validate the same promo again.
        /// </summary>
        private static void ShoppingCartViewModel_OnLoaded()
        {
            var shoppingCart = RentalShoppingCartService?.CurrentRentalShoppingCart;
            var personalizationSession = Session.Session.Instance?.PersonalizationSession;
            var isPendingPromo = !string.IsNullOrEmpty(personalizationSession?.SelectedPromo);
            var inCartPromo = shoppingCart?.Promotion;

            // Check if the promotion is already applied and if not apply it.
            if (isPendingPromo && personalizationSession?.SelectedPromo != inCartPromo?.Name)
            {
                LogHelper.Instance.Log("Validating promotion " + personalizationSession.SelectedPromo + " selected from My Perks screen.");
                ValidatePromoCode(personalizationSession.SelectedPromo);
            }
        }

        /// <summary>
        /// Validates a code through PromotionFunctions, then unwinds the view stack from the result
        /// callbacks. A valid code unwinds to the shopping cart view. An invalid one unwinds to the
        /// promo keyboard if it is anywhere on the stack, leaving it on top, and otherwise to the
        /// shopping cart view. The string arguments name the reason for each unwind.
        /// </summary>
        private static void ValidatePromoCode(string promoCode)
        {
            LogHelper.Instance.Log("calling show promo callback");

            // Neither local callback reads its result argument; they differ only in where the
            // stack is unwound to.
            void ShowPromoCodeValidResult(IPromoCodeValidationResult result)
            {
                BaseViewController.GetViewService().UnwindToSafe("shopping_cart_view", false, "ShoppingCart:get_promo_code (on_complete)");
            }

            void ShowPromoCodeInvalidResult(IPromoCodeValidationResult result)
            {
                if (BaseViewController.GetViewService()?.Stack.Any(vfi => vfi.ViewFrame?.ViewName == "keyboard_promo_view") == true)
                {
                    BaseViewController.GetViewService()?.UnwindToSafe("keyboard_promo_view", false, "ShoppingCart:get_promo_code (on_error)");
                }
                else
                {
                    BaseViewController.GetViewService()?.UnwindToSafe("shopping_cart_view", false, "ShoppingCart:get_promo_code (on_error)");
                }
            }

            PromotionFunctions.ValidatePromoCode(promoCode, ShowPromoCodeValidResult, ShowPromoCodeInvalidResult);
        }

        /// <summary>
        /// Toggles points redemption in the simple cases and otherwise opens the member points
        /// screen. When loyalty is not signed in, the loyalty-down popup is shown, and both its
        /// timeout and continue go back. A null or zero balance shows the not-enough-points error
        /// before the cart is examined.
        /// </summary>
        private static void ShoppingCartViewModel_OnUsePointsButtonClicked()
        {
            BaseViewController.ProcessWPFHit();
            BaseViewController.AnalyticsService?.AddButtonPressEvent("ShoppingCartUsePoints");

            if (PersonalizationFunctions.IsLoyaltySignedIn == false)
            {
                MessagePopupViewController.ShowLoyaltyIsDownMessage(() => { OrchestrationService.ViewGoBackSafe("Loyalty is down message popup timeout"); },
                                                                    () => { OrchestrationService.ViewGoBackSafe("Loyalty is down message popup continue"); });
                return;
            }

            var pointsBalance = Session.Session.Instance?.PersonalizationSession?.LoyaltySession?.PointsBalance;

            if ((pointsBalance ?? 0) == 0)
            {
                PersonalizationFunctions.ShowNotEnoughPointsError();
                return;
            }

            var isValidShoppingCart = false;
            var shoppingCart = RentalShoppingCartService?.CurrentRentalShoppingCart;

            if (shoppingCart != null)
            {
                // Exactly one redeemable title and none marked: it is marked if the balance covers
                // its PointsToRedeem, so balance 1200 against cost 1000 marks it, while 800 leaves
                // the cart invalid. A null PointsToRedeem makes the comparison false. Exactly one
                // marked and none redeemable: it is unmarked. Any other mix, such as two
                // redeemable titles, falls to ShowUseMemberPoints.
                var redeemableItems = shoppingCart.RedeemableItems;
                var toBeRedeemedItems = shoppingCart.ToBeRedeemedItems;

                // Only one redeemable cart title optional with only one to be redeemed cart title being a simple toggle switch
                if (redeemableItems.Count == 1 && toBeRedeemedItems.Count == 0)
                {
                    var redeemableItem = redeemableItems.First();
                    // The balance is read again from the session, and GetValueOrDefault turns a
                    // null into 0.
                    pointsBalance = Session.Session.Instance?.PersonalizationSession?.LoyaltySession?.PointsBalance;

                    if (pointsBalance.GetValueOrDefault() >= redeemableItem.LoyaltyPointsRecord.PointsToRedeem)
                    {
                        redeemableItem.LoyaltyPointsRecord.ToBeRedeemed = true;
                        isValidShoppingCart = true;
                    }
                }
                else if (toBeRedeemedItems.Count == 1 &&
                         redeemableItems.Count == 0)
                {
                    toBeRedeemedItems.First().LoyaltyPointsRecord.ToBeRedeemed = false;
                    isValidShoppingCart = true;
                }
            }

            var viewService = BaseViewController.GetViewService();

            // After a toggle, the promo is validated again and the service fee recalculated for
            // the changed redemption, then the view service's Show is called. Without a valid
            // toggle, a cart or a view service, the member points screen opens instead.
            if (shoppingCart != null && viewService != null && isValidShoppingCart)
            {
                shoppingCart.ValidateAndUpdatePromoCode();
                shoppingCart.UpdateServiceFee();
                viewService.Show();
            }
            else
            {
                PersonalizationFunctions.ShowUseMemberPoints();
            }
        }

        /// <summary>
        /// Records the press and opens the perks sign-up info popup.
        /// </summary>
        private static void ShoppingCartViewModel_OnPointsBalanceInfoButtonClicked()
        {
            BaseViewController.ProcessWPFHit();
            BaseViewController.AnalyticsService?.AddButtonPressEvent("ShoppingCartPointsBalanceInfo");

            OrchestrationService.ViewShow("perks_signup_info_popup_view");
        }

        /// <summary>
        /// Records the press and opens the regular sign-in or sign-up dialog.
        /// </summary>
        private static void ShoppingCartViewModel_OnSignInButtonClicked()
        {
            BaseViewController.ProcessWPFHit();
            BaseViewController.AnalyticsService?.AddButtonPressEvent("ShoppingCartSignIn");

            PersonalizationFunctions.ShowRegularSignInSignUpDialog();
        }

        /// <summary> Remove item from shopping cart. </summary>
        /// <param name="displayProductModel"> The browse item model. </param>
        /// <param name="parameter">           The command parameter. </param>
        private static void RemoveItemFromShoppingCart(DisplayProductModel displayProductModel, object parameter)
        {
            BaseViewController.ProcessWPFHit();

            // Only rows whose Data is a cart item are logged and removed. The removal itself is
            // done by ShoppingCartViewFunctions with the same row and parameter.
            if (displayProductModel?.Data is IBaseRentalShoppingCartItem shoppingCartItem)
            {
                BaseViewController.AnalyticsService?.AddButtonPressEvent("ShoppingCartDelete")?.AddData(ProductData.ToProductData(shoppingCartItem));

                ShoppingCartViewFunctions.RemoveItemFromShoppingCart(displayProductModel, parameter);
            }
        }

        /// <summary>
        /// Routes Pay through promotion checks before checkout, trying the branches in order:
        /// return-visit promo, RentXGetX, FirstNightFree without campaign titles, any promotion
        /// with campaign titles, then everything else including no promotion. A FirstNightFree
        /// promo with campaign titles therefore takes the title-level branch, and a RentXGetX promo
        /// always takes its own. A null cart records only the analytics event.
        /// </summary>
        private static void ShoppingCartViewModel_OnPayButtonClicked()
        {
            BaseViewController.AnalyticsService?.AddButtonPressEvent("ShoppingCartPayNow");

            var rentalShoppingCart = RentalShoppingCartService?.CurrentRentalShoppingCart;

            if (rentalShoppingCart != null)
            {
                var promotion = rentalShoppingCart.Promotion;

                // Branch 1) The promo code is "return visit", which is a static default promo, but PromotionService doesn't know about it.
                // This check has to come before checking other intents such as RxGx, first night free etc.
                if (promotion != null &&
                    promotion.IsReturnVisit)
                {
                    // A missing PromotionService instance counts as no warning needed, so checkout
                    // begins directly.
                    var needToShowReturnVisitIneligibleCartWarning = PromotionService.Instance?.NeedToShowReturnVisitIneligibleCartWarning ?? false;

                    if (!needToShowReturnVisitIneligibleCartWarning)
                    {
                        CheckoutFunctions.BeginCheckout();
                    }
                    else
                    {
                        // If the return visit ineligible cart warning was shown when clicking the pay button, set a flag to skip another one right before checking out.
                        BrowseState.ReturnVisitIneligibleCartWarningShown = true;

                        // The popup's three callbacks: timeout and continue both go back and begin
                        // checkout. Back goes back and reopens browse with the current browse
                        // filters.
                        MessagePopupViewController.ShowPromoCodeReturnVisitIneligibleCartWarning(Resources.pay,
                                                                                                  () =>
                                                                                                  {
                                                                                                      OrchestrationService.ViewGoBackSafe("ShowPromoCodeReturnVisitIneligibleCartWarning time out");
                                                                                                      CheckoutFunctions.BeginCheckout();
                                                                                                  },
                                                                                                  () =>
                                                                                                  {
                                                                                                      OrchestrationService.ViewGoBackSafe("ShowPromoCodeReturnVisitIneligibleCartWarning back");
                                                                                                      BrowseProducts(BrowseState.TitleFamily, BrowseState.Genre, BrowseState.Rating, BrowseState.Sort);
                                                                                                  },
                                                                                                  () =>
                                                                                                  {
                                                                                                      OrchestrationService.ViewGoBackSafe("ShowPromoCodeReturnVisitIneligibleCartWarning continue");
                                                                                                      CheckoutFunctions.BeginCheckout();
                                                                                                  }
                                                                                                );
                    }
                }
                    // Branch 2) RxGx Promo.
                else if (promotion != null &&
                         promotion.Intent == PromotionIntentCode.RentXGetX)
                {
                    // ValidateAndUpdatePromoCode checks the promo against the current cart, and a
                    // null result is treated as invalid.
                    var result = rentalShoppingCart.ValidateAndUpdatePromoCode();

                    if (result != null &&
                        result.IsCartValid)
                    {
                        CheckoutFunctions.BeginCheckout();
                    }
                    else
                    {
                        // Callbacks in order: timeout only goes back, leaving the customer on the
                        // cart. Don't-use clears the promo, goes back, then runs the in-cart offer
                        // check. Use-promo keeps the promo, resets browse state to defaults and
                        // opens browse. The message joins the result's title and message with a
                        // blank line; a null result leaves only the two line breaks.
                        MessagePopupViewController.ShowRxGxPromoCodeInvalidWarning(
                                                                                    () =>
                                                                                    {
                                                                                        BaseViewController.GetViewService()?.GoBackSafe("Show RxGx Promo Code Invalid Warning popup timed out");
                                                                                    },
                                                                                    () =>
                                                                                    {
                                                                                        BaseViewController.AnalyticsService?.AddButtonPressEvent("ShoppingCartRemovePromo");

                                                                                        rentalShoppingCart.ClearPromoCode();

                                                                                        BaseViewController.GetViewService()?.GoBackSafe("Show RxGx Promo Code Invalid Warning popup: don't use promo");

                                                                                        ShowInCartOfferOrProceedCheckout(rentalShoppingCart);
                                                                                    },
                                                                                    () =>
                                                                                    {
                                                                                        BaseViewController.AnalyticsService?.AddButtonPressEvent("ShoppingCartKeepPromo");

                                                                                        BaseViewController.GetViewService()?.GoBackSafe("Show RxGx Promo Code Invalid Warning popup: use promo");

                                                                                        BrowseState.SetDefaultBrowseStateSet();
                                                                                        OrchestrationService.ViewShow("browse_view", parameter: BrowseFunctions.GetBrowseViewparameters());
                                                                                    },
                                                                                    result?.Title + Environment.NewLine + Environment.NewLine + result?.Message);
                    }
                }
                    // Branch 3) First Night Free Promo
                else if (promotion != null &&
                         promotion.Intent == PromotionIntentCode.FirstNightFree &&
                         !(promotion.CampaignTitles?.Titles?.Count > 0))
                {
                    var result = rentalShoppingCart.ValidateAndUpdatePromoCode();

                    if (result?.IsCartValid == true)
                    {
                        CheckoutFunctions.BeginCheckout();
                    }
                    else
                    {
                        // The warning text comes from the promotion's ProductTypeId when set, else
                        // from its FormatIds when there is at least one, else it stays empty.
                        var firstNightFreePromoCodeInvalidWarningMessage = string.Empty;

                        if (promotion.ProductTypeId != null)
                        {
                            firstNightFreePromoCodeInvalidWarningMessage = PromotionFunctions.GetFirstNightFreePromoCodeInvalidWarningMessage(promotion.ProductTypeId);
                        }
                        else if (promotion.FormatIds?.Count > 0)
                        {
                            firstNightFreePromoCodeInvalidWarningMessage = PromotionFunctions.GetFirstNightFreePromoCodeInvalidWarningMessage(promotion.FormatIds);
                        }
                        else
                        {
                            firstNightFreePromoCodeInvalidWarningMessage = string.Empty;
                        }

                        // Same three callbacks as the RentXGetX warning, using the
                        // first-night-free popup and the text chosen above.
                        MessagePopupViewController.ShowFirstNightFreePromoCodeInvalidWarning(
                                                                                              () =>
                                                                                              {
                                                                                                  BaseViewController.GetViewService()?.GoBackSafe("Show First Night Free Promo Code Invalid Warning popup timed out");
                                                                                              },
                                                                                              () =>
                                                                                              {
                                                                                                  BaseViewController.AnalyticsService?.AddButtonPressEvent("ShoppingCartRemovePromo");

                                                                                                  rentalShoppingCart.ClearPromoCode();

                                                                                                  BaseViewController.GetViewService()?.GoBackSafe("Show First Night Free Promo Code Invalid Warning popup: don't use promo");

                                                                                                  ShowInCartOfferOrProceedCheckout(rentalShoppingCart);
                                                                                              },
                                                                                              () =>
                                                                                              {
                                                                                                  BaseViewController.AnalyticsService?.AddButtonPressEvent("ShoppingCartKeepPromo");

                                                                                                  BaseViewController.GetViewService()?.GoBackSafe("Show First Night Free Promo Code Invalid Warning popup: use promo");

                                                                                                  BrowseState.SetDefaultBrowseStateSet();
                                                                                                  OrchestrationService.ViewShow("browse_view", parameter: BrowseFunctions.GetBrowseViewparameters());
                                                                                              },
                                                                                              firstNightFreePromoCodeInvalidWarningMessage);
                    }
                }
                    // Branch 4) Title Level Promo.
                else if (promotion?.CampaignTitles?.Titles?.Count > 0)
                {
                    // Title-level promos are validated the same way. Their warning popup takes the
                    // same three callbacks and no message argument.
                    var result = rentalShoppingCart.ValidateAndUpdatePromoCode();

                    if (result?.IsCartValid == true)
                    {
                        CheckoutFunctions.BeginCheckout();
                    }
                    else
                    {
                        MessagePopupViewController.ShowTitleLevelPromoCodeInvalidWarning(
                                                                                          () =>
                                                                                          {
                                                                                              BaseViewController.GetViewService()?.GoBackSafe("Show Title Level Promo Code Invalid Warning popup timed out");
                                                                                          },
                                                                                          () =>
                                                                                          {
                                                                                              BaseViewController.AnalyticsService?.AddButtonPressEvent("ShoppingCartRemovePromo");

                                                                                              rentalShoppingCart.ClearPromoCode();

                                                                                              BaseViewController.GetViewService()?.GoBackSafe("Show Title Level Promo Code Invalid Warning popup: don't use promo");

                                                                                              ShowInCartOfferOrProceedCheckout(rentalShoppingCart);
                                                                                          },
                                                                                          () =>
                                                                                          {
                                                                                              BaseViewController.AnalyticsService?.AddButtonPressEvent("ShoppingCartKeepPromo");

                                                                                              BaseViewController.GetViewService()?.GoBackSafe("Show Title Level Promo Code Invalid Warning popup: use promo");

                                                                                              BrowseState.SetDefaultBrowseStateSet();
                                                                                              OrchestrationService.ViewShow("browse_view", parameter: BrowseFunctions.GetBrowseViewparameters());
                                                                                          });
                    }
                }
                    // Branch 5) Nothing special to evaluate.
                else
                {
                    // With no promotion, or one matched by no branch above, the cart goes straight
                    // to the in-cart offer check.
                    ShowInCartOfferOrProceedCheckout(rentalShoppingCart);
                }
            }
        }

        /// <summary>
        /// Shows the in-cart offer message only when every condition holds; otherwise it begins
        /// checkout. A null cart fails IsFull == false and goes to checkout. A missing client
        /// service or campaign counts EnableInCart as true. Once InCartPromoOfferMade is set on the
        /// cart, the offer is skipped.
        /// </summary>
        private static void ShowInCartOfferOrProceedCheckout(IRentalShoppingCart rentalShoppingCart)
        {
            // We need to offer the user an "In-Cart offer" if:
            // The cart is not full, the In-Cart offer is enabled by config, neither the "free In-Cart" nor the "rent_two_get_one_get_one" promo is running,
            // the cart qualifies for InCart and they haven't been already offered/seen the promo.
            var inCartPromoCondition = rentalShoppingCart?.IsFull == false && (KioskClientService?.Campaign?.EnableInCart ?? true) &&
                                       !(PromotionService.Instance.IsFreeInCartOfferRunning ||
                                         PromotionService.Instance.IsRentTwoInCartOfferRunning) &&
                                       PromotionService.Instance.CartQualifiesForInCartOffer(rentalShoppingCart) && !rentalShoppingCart.InCartPromoOfferMade;

            if (inCartPromoCondition)
            {
                ShoppingCartViewFunctions.ShowInCartOfferMessage();
            }
            else
            {
                CheckoutFunctions.BeginCheckout();
            }
        }

        /// <summary> Shopping cart view model on back button clicked. </summary>
        private static void ShoppingCartViewModel_OnBackButtonClicked()
        {
            BaseViewController.AnalyticsService?.AddButtonPressEvent("ShoppingCartBack");

            // Back reopens browse with the last family, genre, rating and sort, but BrowseProducts
            // still resets page, price range, studio and title type.
            BrowseProducts(BrowseState.TitleFamily, BrowseState.Genre, BrowseState.Rating, BrowseState.Sort);
        }

        /// <summary> Shopping cart view model on add movie button clicked.  Go back to browse, skipping the title menu. </summary>
        private static void ShoppingCartViewModel_OnAddMovieButtonClicked()
        {
            BaseViewController.AnalyticsService?.AddButtonPressEvent("ShoppingCartAddMovie");

            if (RentalShoppingCartService?.CurrentRentalShoppingCart != null)
            {
                RentalShoppingCartService.CurrentRentalShoppingCart.InCartTitleMarketing = false;
            }

            // Add-movie opens the Title family with genre, rating and sort cleared, unlike Back,
            // which keeps the stored ones.
            BrowseProducts(TitleFamily.Title, null, null, null);
        }

        /// <summary>
        /// Opens the detail view for a BraritoPlus subscription row, passing the product as the
        /// view parameter. Rows without a subscription product do nothing, not even the analytics
        /// event.
        /// </summary>
        private static void ShoppingCartViewModel_OnViewOfferDetailsButtonClicked(DisplayProductModel displayProductModel)
        {
            BaseViewController.ProcessWPFHit();

            var shoppingCartSubscriptionItem = displayProductModel?.Data as IRentalShoppingCartSubscriptionItem;

            if (shoppingCartSubscriptionItem?.SubscriptionProduct != null)
            {
                var subscriptionProduct = shoppingCartSubscriptionItem.SubscriptionProduct;
                BaseViewController.AnalyticsService?.AddButtonPressEvent("ShoppingCartViewOfferDetails")
                          .AddData(ProductData.ToProductData(subscriptionProduct));

                if (subscriptionProduct is IBraritoPlusSubscriptionProduct braritoPlusSubscriptionProduct)
                {
                    OrchestrationService.ViewShow("brarito_plus_offer_detail_view", braritoPlusSubscriptionProduct);
                }
                else
                {
                    // Only Brarito+ subscription products have a detail view. Other types are
                    // logged and nothing opens.
                    LogHelper.Instance.Log("Unable to find subscription product.");
                }
            }
        }

        /// <summary>
        /// Resets browse state to one title family, with page 1 and no price or studio filter, then
        /// opens browse. The Subscription family switches both the sort and the mode to the
        /// Brarito+ subscription list.
        /// </summary>
        private static void BrowseProducts(TitleFamily titleFamily, Genres? genre, Ratings? rating, BrowseSort? sort)
        {
            // Every browse field is written here, so a studio or price filter from an earlier
            // browse never carries over. For example, TitleFamily.Subscription gives sort
            // BraritoPlus and mode SUBSCRIPTIONS, and any other family gives None and TITLES.
            BrowseState.TitleFamily = titleFamily;
            BrowseState.TitleType = TitleType.UNKNOWN;
            BrowseState.BrowseSelectedSort = titleFamily == TitleFamily.Subscription ? BrowseSelectedSort.BraritoPlus : BrowseSelectedSort.None;
            BrowseState.Genre = genre;
            BrowseState.Rating = rating;
            BrowseState.Sort = sort;
            BrowseState.BrowseMode = titleFamily == TitleFamily.Subscription ? BrowseViewFilter.SUBSCRIPTIONS : BrowseViewFilter.TITLES;
            BrowseState.PageNumber = 1;
            BrowseState.BrowsePriceRangeFilter = null;
            BrowseState.BrowseStudio = null;
            // GetBrowseViewparameters is called after all fields are set, so the browse view opens
            // with the state just written.
            OrchestrationService.ViewShow("browse_view", parameter: BrowseFunctions.GetBrowseViewparameters());
        }

        /// <summary>
        /// The bag-level Brarito+ label is shown only in ADA mode. Outside ADA mode, each eligible
        /// row shows its own label instead, as set in PopulateDisplayCheckoutProductModel. It also
        /// needs redemption enabled, an active subscription, and at least one eligible title.
        /// </summary>
        private static void UpdateADABraritoPlusMovieInfo(ShoppingCartViewModel shoppingCartViewModel, IRentalShoppingCart rentalShoppingCart)
        {
            // Any failing condition collapses the label. A null cart collapses it before
            // TitleItems is read, and titles with no product count as not eligible.
            shoppingCartViewModel.BraritoPlusMovieInfoVisibility =
                !IsADAMode ||
                !Configuration.Configuration.Instance.KioskSession.MarketingGeneral.EnableBraritoPlusRedemption ||
                !HasActiveBraritoPlusSubscription ||
                rentalShoppingCart == null ||
                !rentalShoppingCart.TitleItems.Any(x => x?.TitleProduct?.IsBraritoPlusEligible == true)
                    ? Visibility.Collapsed
                    : Visibility.Visible;
            shoppingCartViewModel.BraritoPlusMovieInfoButtonText = Resources.brarito_plus_movie;
        }

        private static void ConfigureTextAndVisibility(ShoppingCartViewModel shoppingCartViewModel)
        {
            if (shoppingCartViewModel != null)
            {
                // Set culture for any sending loyalty messages (used by other methods as well)
                OrchestrationService.SetCurrentUICulture();

                var personalizationSession = Session.Session.Instance?.PersonalizationSession;
                var shoppingCart = RentalShoppingCartService?.CurrentRentalShoppingCart;

                // Header texts come from Resources, which resolve against the UI culture set just
                // above.
                shoppingCartViewModel.LabelTop = Resources.my_bag;
                shoppingCartViewModel.PriceHeaderText = Resources.summary;
                shoppingCartViewModel.BackButtonText = Resources.back_button.ToUpper();

                // Without a session return time, the default is 21 hours after midnight, placed on
                // today's date. Whole-minute times drop the seconds: 21:00:00 formats as 9:00 PM
                // under an English culture, while 21:00:30 keeps its seconds.
                var returnTime = Session.Session.Instance?.RentalReturnTime ?? TimeSpan.FromHours(21);
                var returnDateTime = DateTime.Today.Add(returnTime);
                var returnTimeString = returnTime.Seconds == 0 ? returnDateTime.ToString("h:mm tt") : returnDateTime.ToString("h:mm:ss tt");

                shoppingCartViewModel.PassiveSaleNote = string.Format(Resources.passive_sale_note, returnTimeString);
                // The footnote shows whenever any title item is multi-disc, matching the asterisks
                // after the disc count on those rows.
                shoppingCartViewModel.MDVFootnoteVisibility = shoppingCart.TitleItems.Any(x => x.MultiDisc) ? Visibility.Visible : Visibility.Collapsed;
                shoppingCartViewModel.MDVFootnote = shoppingCart.TitleItems.Any(x => x.MultiDisc)
                    ? Resources.multi_disc_vend_footnote
                    : null;

                // Extract the service fee percentage and create the service fee text, hide the text if the service fee is 0
                var serviceFeeAmount = ((shoppingCart?.DefaultServiceFee ?? 0) * 100);
                // The fee fraction becomes a whole percent by truncation, so 0.1 gives 10 and
                // 0.075 gives 7. A null cart gives 0, which hides the text.
                var serviceFeeInt = (int) serviceFeeAmount;

                shoppingCartViewModel.ServiceFeeText = string.Format(Resources.service_fee_text, serviceFeeInt);

                shoppingCartViewModel.ServiceFeeTextVisibility = serviceFeeInt > 0 ? Visibility.Visible : Visibility.Collapsed;

                shoppingCartViewModel.TermsAndPrivacyButtonText = Resources.terms_link_text;

                // Signed-in customers get a smaller bottom margin under the promo button, 48
                // instead of 74.
                shoppingCartViewModel.PromoCodeButtonMargin = PersonalizationFunctions.IsSignedIn ? new Thickness(0, 0, 0, 48) : new Thickness(0, 0, 0, 74);

                // With BraritoPlus redemption on and an active subscription, the button uses the
                // BraritoPlus edit or use text and shows no count. Otherwise it shows edit or
                // apply, with the stored promos, minus BraritoPlus ones, counted in brackets. For
                // example, 3 stored with 1 BraritoPlus gives (2), and a count of 0 adds nothing.
                if (Configuration.Configuration.Instance.KioskSession.MarketingGeneral.EnableBraritoPlusRedemption &&
                    HasActiveBraritoPlusSubscription)
                {
                    shoppingCartViewModel.PromoCodeButtonText = shoppingCart?.Promotion != null ? Resources.promo_code_button_edit_brarito_plus_text : Resources.promo_code_button_use_brarito_plus_text;
                }
                else
                {
                    shoppingCartViewModel.PromoCodeButtonText = shoppingCart?.Promotion != null ? Resources.promo_code_button_edit_text : Resources.promo_code_button_apply_text;

                    // Update promo code button text with a number indicating number of stored promo codes
                    var numberOfStoredPromoCodes = (personalizationSession?.StoredPromoCodes?.Count ?? 0) -
                                                   (personalizationSession?.StoredPromoCodes?.GetBraritoPlusPromos()?.Count ?? 0);

                    if (numberOfStoredPromoCodes > 0)
                    {
                        shoppingCartViewModel.PromoCodeButtonText += $" ({numberOfStoredPromoCodes})";
                    }
                }

                shoppingCartViewModel.SignInIncentiveText = Resources.sign_in_incentive_text;

                // The incentive text and the sign-in button share the same IsSignInEnabled switch.
                shoppingCartViewModel.SignInIncentiveTextVisibility = PersonalizationFunctions.IsSignInEnabled ? Visibility.Visible : Visibility.Collapsed;

                shoppingCartViewModel.SignInButtonText1 = Resources.use_and_earn_points;

                shoppingCartViewModel.SignInButtonText2 = Resources.sign_in_button_text2.ToUpper();

                shoppingCartViewModel.SignInButtonVisibility = PersonalizationFunctions.IsSignInEnabled ? Visibility.Visible : Visibility.Collapsed;

                // First BraritoPlus subscription item in the bag, or null. It decides the
                // estimated-tax label and the BraritoPlus accept-and-pay text below.
                var braritoPlusSubscription = shoppingCart.SubscriptionItems.FirstOrDefault(x => x.SubscriptionProduct.SubscriptionType == SubscriptionType.BraritoPlus);

                // Create dynamic empty heading
                var returnVisitNotApplied = shoppingCart?.Promotion?.IsReturnVisit == true && shoppingCart.Promotion?.Intent == PromotionIntentCode.FirstNightFree;
                var discountLabelIsEmpty =
                    (shoppingCart?.Totals?.DiscountAmountUsed ?? 0) <= 0;
                // Label priority: a return-visit promo with the FirstNightFree intent and no
                // discount used gets its own text. Next comes points redemption, with combined
                // variants for a BraritoPlus benefit or a promo, then the BraritoPlus benefit
                // alone, then any promo, then the plain label. returnVisitNotApplied on its own,
                // without the empty-discount test, also forces the discount line visible below.
                if (returnVisitNotApplied &&
                    discountLabelIsEmpty)
                {
                    shoppingCartViewModel.PricingModel.DiscountLabelText = Resources.discount_label_return_visit_not_applied_text;
                }
                else if (shoppingCart?.HasItemsToBeRedeemed == true)
                {
                    shoppingCartViewModel.PricingModel.DiscountLabelText = Resources.discount_label_points_text;
                    // When points are redeemed, the label also names the Brarito+ benefit if one
                    // is selected, or else the promo if there is one.
                    if (shoppingCart?.HasBraritoPlusFreeOneNightRentalSelected == true)
                    {
                        shoppingCartViewModel.PricingModel.DiscountLabelText = Resources.discount_label_points_and_brarito_plus_benefit_text;
                    }
                    else if (shoppingCart?.Promotion != null)
                    {
                        shoppingCartViewModel.PricingModel.DiscountLabelText = Resources.discount_label_points_and_promo_text;
                    }
                }
                else if (shoppingCart?.HasBraritoPlusFreeOneNightRentalSelected == true)
                {
                    shoppingCartViewModel.PricingModel.DiscountLabelText = Resources.discount_label_brarito_plus_benefit_text;
                }
                else if (shoppingCart?.Promotion != null)
                {
                    shoppingCartViewModel.PricingModel.DiscountLabelText = Resources.discount_label_promo_text;
                }
                else
                {
                    shoppingCartViewModel.PricingModel.DiscountLabelText = Resources.discount_label;
                }

                shoppingCartViewModel.PricingModel.ServiceFeeLabelText = Resources.service_fee_label;
                shoppingCartViewModel.PricingModel.SubtotalLabelText = Resources.subtotal_label;
                // The label says estimated tax whenever a Brarito+ subscription is in the bag.
                shoppingCartViewModel.PricingModel.TaxLabelText = braritoPlusSubscription != null ? Resources.estimated_tax_label : Resources.tax_label;
                shoppingCartViewModel.PricingModel.TotalLabelText = Resources.total_label;

                // Add points estimate text
                shoppingCartViewModel.PointsEstimateIntroText = Resources.points_estimate_intro;
                shoppingCartViewModel.PointsEstimateEndText = Resources.points_estimate_end;

                // Add pricing data
                shoppingCartViewModel.PricingModel.SubtotalValueText = $"{shoppingCart?.Totals?.SubTotal + shoppingCart?.Totals?.DiscountAmountUsed ?? 0:C}";

                // The subtotal above is SubTotal plus DiscountAmountUsed. Because + binds tighter
                // than ??, a null in either gives 0, so 9.00 and 2.00 show 11.00 in currency
                // format. The store's state is fetched for the tax line, which collapses when the
                // state equals SC or MD.
                var state = ServiceLocator.Instance.GetService<IDataService>()?.GetStore()?.State;

                shoppingCartViewModel.PricingModel.TaxLineVisibility = state == "SC" || state == "MD" ? Visibility.Collapsed : Visibility.Visible;

                // A null tax amount or total formats to an empty string. The total uses f2 with no
                // currency symbol, so 12.5 shows as 12.50.
                shoppingCartViewModel.PricingModel.TaxValueText = $"{shoppingCart?.Totals?.TaxAmount:C}";

                shoppingCartViewModel.PricingModel.TotalValueText = $"{shoppingCart?.Totals?.GrandTotal:f2}";

                // Only show the PromoCodeButton if the promotion isn't already anything SPECIAL that cannot be changed, or if the promotion isn't a multi-night promo like "Stay 4 nights and get the 5th free"
                shoppingCartViewModel.PromoCodeButtonEnabled =
                                     (shoppingCart?.InCartPromoOfferMade != true || shoppingCart.InCartPromoOfferCancel) &&
                                     (shoppingCart?.TitleItems.Any(x => !x.PricingRecord.IsMultiNightPrice) != false ||
                                      shoppingCart.TitleItems.Count == 0);

                // The promo button rule above keeps the button enabled unless an in-cart offer was
                // made and not cancelled, or at least one title exists and every title is
                // multi-night priced. A null cart leaves it enabled. The discount text starts in
                // currency format, so 0.04 becomes -$0.04 under en-US.
                var discountValue = $"{shoppingCart?.Totals?.DiscountAmountUsed:C}";
                // A zero or missing discount blanks the text unless returnVisitNotApplied holds.
                // In that case a zero discount with Totals present still prints as a negative zero
                // amount, and the line stays visible.
                if ((shoppingCart?.Totals?.DiscountAmountUsed ?? 0) == 0 && !returnVisitNotApplied)
                {
                    discountValue = string.Empty;
                }

                // Discount value is something like -$0.04
                if (!string.IsNullOrEmpty(discountValue))
                {
                    discountValue = $"-{discountValue}";
                }

                shoppingCartViewModel.PricingModel.DiscountValueText = discountValue;
                shoppingCartViewModel.PricingModel.DiscountLineVisibility = (shoppingCart?.Totals?.DiscountAmountUsed ?? 0) > 0 || returnVisitNotApplied
                    ? Visibility.Visible
                    : Visibility.Collapsed;
                // The service fee line shows only for a positive fee, and a null fee formats as
                // empty text.
                shoppingCartViewModel.PricingModel.ServiceFeeValueText = $"{shoppingCart?.Totals?.ServiceFee:C}";
                shoppingCartViewModel.PricingModel.ServiceFeeLineVisibility = (shoppingCart?.Totals?.ServiceFee ?? 0) > 0 ? Visibility.Visible : Visibility.Collapsed;

                // Pay is enabled only when the cart has at least one item; a null cart disables
                // it.
                shoppingCartViewModel.PayButtonEnabled = (shoppingCart?.Count ?? 0) > 0;

                // Signed-in customers see one line, the first pay text in upper case. Others see
                // the first pay text on its own line and the second text in upper case.
                shoppingCartViewModel.PayButtonText1 = PersonalizationFunctions.IsSignedIn ? null : Resources.shopping_cart_pay_button_text1;

                shoppingCartViewModel.PayButtonText1Visibility = PersonalizationFunctions.IsSignedIn ? Visibility.Collapsed : Visibility.Visible;

                shoppingCartViewModel.PayButtonText2 = PersonalizationFunctions.IsSignedIn ? Resources.shopping_cart_pay_button_text1.ToUpper() : Resources.shopping_cart_pay_button_text2.ToUpper();


                // rp is the BraritoPlus accept-and-pay sentence with a leading space, or null
                // without a BraritoPlus subscription. A null interpolates as nothing.
                var rp = braritoPlusSubscription != null
                    ? $" {Resources.shopping_cart_brarito_plus_accept_and_pay_text}"
                    : null;

                // The sweepstakes legal text appears only when it is enabled in config and some
                // title's studio equals "sony", compared in lower case. The short version is used
                // when the Brarito+ text is also present. A title without a product or studio
                // does not match.
                var sonySweepstakesAbbreviatedLegalText = !(Configuration.Configuration.Instance.KioskSession.Browse.EnableSonySweepstakes &&
                                                           (shoppingCart?.TitleItems.Any(x => x.TitleProduct?.Studio?.ToLower() == "sony") ?? false))
                                                              ? null
                                                              : string.IsNullOrEmpty(rp)
                                                                  ? $" {Resources.sony_sweepstakes_legal_text}"
                                                                  : $" {Resources.sony_sweepstakes_abbreviated_legal_text}";

                // With a BraritoPlus subscription and no sweepstakes match, the text is the base
                // sentence followed by a space and the BraritoPlus sentence.
                shoppingCartViewModel.AcceptAndPayText = $"{Resources.shopping_cart_accept_and_pay_text}{rp}{sonySweepstakesAbbreviatedLegalText}";

                // When enabled, the Brarito sweepstakes text replaces the whole accept-and-pay
                // text built above, but only if there are title items.
                if (Configuration.Configuration.Instance.KioskSession.MarketingGeneral.EnableBraritoSweepstakes)
                {
                    if (shoppingCart?.TitleItems?.Count > 0)
                    {
                        shoppingCartViewModel.AcceptAndPayText = Resources.brarito_sweepstakes_accept_and_pay_text ?? "";

                        if (braritoPlusSubscription != null)
                        {
                            shoppingCartViewModel.AcceptAndPayText = Resources.brarito_sweepstakes_and_brarito_plus_accept_and_pay_text ?? "";
                        }
                    }
                }

                shoppingCartViewModel.AddMovieButtonText = Resources.add_movie_button_text.ToUpper();
                shoppingCartViewModel.UpdateBagButtonText = Resources.update_bag.ToUpper();
                // The update-bag button is the ADA counterpart of the add-movie button and shows
                // only in ADA mode.
                shoppingCartViewModel.UpdateBagButtonVisibility = IsADAMode ? Visibility.Visible : Visibility.Collapsed;

                // Both helpers run after the texts above. UpdateLoyaltyStatus is also called by
                // each estimate callback, so it must set every loyalty field from scratch.
                UpdateADABraritoPlusMovieInfo(shoppingCartViewModel, shoppingCart);

                UpdateLoyaltyStatus(shoppingCartViewModel, shoppingCart);

                shoppingCartViewModel.BraritoPlusOfferHeaderText = Resources.brarito_plus_offer_my_bag_title;
                shoppingCartViewModel.BraritoPlusOfferText = Resources.brarito_plus_offer_my_bag_subtitle;

                // The offer needs all of these: config enabled, not ADA mode, no subscription
                // removed this session, at most 2 items, no subscription in the bag, and either
                // not signed in or allowed to add Brarito+. A null cart makes Count <= 2 null,
                // which counts as false.
                shoppingCartViewModel.BraritoPlusOfferVisibility = Configuration.Configuration.Instance.KioskSession.MarketingGeneral.EnableBraritoPlusOffer &&
                                                                  !IsADAMode &&
                                                                  !BrowseState.SubscriptionRemoved &&
                                                                  shoppingCart?.Count <= 2 &&
                                                                  (shoppingCart?.SubscriptionItems?.Count ?? 0) == 0 &&
                                                                  (!PersonalizationFunctions.IsSignedIn ||
                                                                   PersonalizationFunctions.CanAddBraritoPlusSubscription())
                    ? Visibility.Visible
                    : Visibility.Collapsed;

                // OfferVisibility follows the BraritoPlus offer alone, and the separator line is
                // always collapsed.
                shoppingCartViewModel.OfferVisibility = shoppingCartViewModel.BraritoPlusOfferVisibility == Visibility.Visible ? Visibility.Visible : Visibility.Collapsed;
                shoppingCartViewModel.OfferSeparatorLineVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Recomputes the whole loyalty area of the view model from the session and cart. It runs
        /// during configuration and after each estimate callback, so it first resets every loyalty
        /// field to hidden defaults and then turns on only what the current state needs. A null
        /// view model does nothing.
        /// </summary>
        private static void UpdateLoyaltyStatus(ShoppingCartViewModel shoppingCartViewModel, IRentalShoppingCart rentalShoppingCart)
        {
            if (shoppingCartViewModel != null)
            {
                // Initialize loyalty screen to hide everything.
                shoppingCartViewModel.LoyaltySystemErrorText = Resources.error_points_down;
                shoppingCartViewModel.LoyaltySystemErrorTextVisibility = Visibility.Collapsed;
                shoppingCartViewModel.PointsEstimateText = string.Format(Resources.points_estimate_text, 0, string.Empty);
                shoppingCartViewModel.PointsEstimateVisibility = Visibility.Collapsed;
                shoppingCartViewModel.PointsBalanceText = string.Format(Resources.shopping_cart_points_balance_text, 0);
                shoppingCartViewModel.PointsBalanceTextVisibility = Visibility.Collapsed;
                shoppingCartViewModel.PointsBalanceInfoButtonVisibility = Visibility.Collapsed;
                shoppingCartViewModel.PointsBalanceStackPanelVisibility = Visibility.Collapsed;
                shoppingCartViewModel.PointsBalanceInsufficientMessageText = string.Format(Resources.shopping_cart_points_balance_insufficient_message_text,
                                                                                           1);
                shoppingCartViewModel.PointsBalanceInsufficientMessageTextAlignment = TextAlignment.Left;
                shoppingCartViewModel.PointsBalanceInsufficientMessageTextVisibility = Visibility.Collapsed;
                shoppingCartViewModel.PointsBalanceSufficientMessageText = string.Format(Resources.shopping_cart_points_balance_sufficient_message_text, 1);
                shoppingCartViewModel.PointsBalanceSufficientMessageStackPanelVisibility = Visibility.Collapsed;
                shoppingCartViewModel.UsePointsButtonText = Resources.use_points.ToUpper();
                shoppingCartViewModel.UsePointsButtonEnabled = false;
                shoppingCartViewModel.UsePointsButtonVisibility = Visibility.Collapsed;

                // Customer redemption capability is unavailable due to a loyalty sign in error, notify the customer.
                if (PersonalizationFunctions.IsSignedIn &&
                    PersonalizationFunctions.IsLoyaltyEnabled &&
                    PersonalizationFunctions.IsLoyaltySignInError)
                {
                    // A loyalty sign-in error shows only the error text. Balance, estimate and the
                    // use-points button stay hidden.
                    shoppingCartViewModel.LoyaltySystemErrorTextVisibility = Visibility.Visible;
                }
                else if (rentalShoppingCart != null &&
                         PersonalizationFunctions.IsLoyaltySignedIn)
                {
                    // The estimate gets a plus sign only for a positive total: 25 points passes 25
                    // and a plus, while 0 passes 0 and an empty sign. The use-points button
                    // becomes visible for any signed-in member with a cart, but it stays disabled
                    // unless a branch below enables it.
                    shoppingCartViewModel.PointsEstimateText = string.Format(Resources.points_estimate_text, rentalShoppingCart.TotalPointsToBeEarned,
                                                                             rentalShoppingCart.TotalPointsToBeEarned > 0 ? "+" : string.Empty);
                    shoppingCartViewModel.PointsEstimateVisibility = Visibility.Visible;
                    shoppingCartViewModel.UsePointsButtonVisibility = Visibility.Visible;

                    // A missing balance counts as 0 here.
                    var pointsBalance = Session.Session.Instance?.PersonalizationSession?.LoyaltySession?.PointsBalance ?? 0;
                    var redeemableItems = rentalShoppingCart.RedeemableItems;
                    var toBeRedeemedItems = rentalShoppingCart.ToBeRedeemedItems;

                    // Marked titles take priority over unmarked redeemable ones. Once anything is
                    // marked, the remaining balance and an undo or edit button are shown, and the
                    // sufficiency messages below are skipped.
                    if (toBeRedeemedItems.Count > 0)
                    {
                        // Calculate points balance after points redemption.
                        var totalPointsRedeemed = toBeRedeemedItems.Sum(titleItem => titleItem.LoyaltyPointsRecord.PointsToRedeem.GetValueOrDefault());

                        // For example, a balance of 2000 with two marked titles of 1000 each shows
                        // a remaining balance of 0. A marked title with no PointsToRedeem
                        // subtracts 0.
                        var customerPointsBalance = pointsBalance - totalPointsRedeemed;

                        shoppingCartViewModel.PointsBalanceText = string.Format(Resources.shopping_cart_remaining_points_balance_text,
                                                                                customerPointsBalance);
                        shoppingCartViewModel.PointsBalanceTextVisibility = Visibility.Visible;
                        shoppingCartViewModel.PointsBalanceStackPanelVisibility = Visibility.Visible;

                        // If only one title to be redeemed and no redeemable titles, offer to undo, otherwise offer to edit
                        if (toBeRedeemedItems.Count == 1 && redeemableItems.Count == 0)
                        {
                            shoppingCartViewModel.UsePointsButtonText = Resources.undo_points.ToUpper();
                        }
                        else
                        {
                            shoppingCartViewModel.UsePointsButtonText = Resources.edit_points.ToUpper();
                        }

                        shoppingCartViewModel.UsePointsButtonEnabled = true;
                    }
                    else if (redeemableItems.Count > 0)
                    {
                        // A single-item bag with a promotion shows the promo or Brarito+ message
                        // instead of a balance. The use-points button stays disabled in this case.
                        if (rentalShoppingCart.Items.Count == 1 && rentalShoppingCart.Promotion != null)
                        {
                            if (rentalShoppingCart.HasBraritoPlusFreeOneNightRentalSelected)
                            {
                                shoppingCartViewModel.PointsBalanceInsufficientMessageText = Resources.shopping_cart_points_balance_insufficient_brarito_plus_message_text;
                            }
                            else
                            {
                                shoppingCartViewModel.PointsBalanceInsufficientMessageText = Resources.shopping_cart_points_balance_insufficient_promo_message_text;
                            }

                            // The centred alignment is used only for this promo case; the reset
                            // above sets Left for every other message.
                            shoppingCartViewModel.PointsBalanceInsufficientMessageTextAlignment = TextAlignment.Center;
                            shoppingCartViewModel.PointsBalanceInsufficientMessageTextVisibility = Visibility.Visible;
                        }
                        else
                        {
                            // The full balance is shown here, since no title is marked yet.
                            shoppingCartViewModel.PointsBalanceText = string.Format(Resources.shopping_cart_points_balance_text, pointsBalance);
                            shoppingCartViewModel.PointsBalanceTextVisibility = Visibility.Visible;
                            shoppingCartViewModel.PointsBalanceStackPanelVisibility = Visibility.Visible;

                            // The cheapest redeemable title by PointsToRedeem is the one
                            // described, and ties go to the earlier item. Its InitialDays defaults
                            // to 1 without a pricing record.
                            var redeemableItem = redeemableItems.OrderBy(titleItem => titleItem.LoyaltyPointsRecord.PointsToRedeem.GetValueOrDefault()).First();
                            var redeemableItemInitialDays = redeemableItem.PricingRecord?.InitialDays ?? 1;
                            var redeemableItemPointsToRedeem = redeemableItem.LoyaltyPointsRecord.PointsToRedeem.GetValueOrDefault();
                            var redeemableItemTitleType = redeemableItem.TitleType.GetDisplayDescription();

                            // The DisplayUpdatedPerksPoints flag chooses both the message wording
                            // and the thresholds. With it on, any balance from 0 gets a message,
                            // and the detailed points-to-go text starts at 1550. With it off, a
                            // zero balance gets no message, and the detailed text starts at 1000.
                            var briefPointsMessageEnabled = Configuration.Configuration.Instance.KioskSession.MarketingGeneral.DisplayUpdatedPerksPoints;
                            var briefPointsMessageEnablePointsLowerThreshold = briefPointsMessageEnabled ? 0 : 1;
                            var briefPointsMessagePointsUpperThreshold = briefPointsMessageEnabled ? 1550 : 1000;

                            // With the flag off and a cheapest title of 1500 points, a balance of
                            // 1200 shows the detailed text with 300 points to go. A balance of 400
                            // shows the general night-count text, and 0 shows nothing while the
                            // info button stays hidden. The use-points button stays disabled in
                            // every insufficient case.
                            if (pointsBalance < redeemableItemPointsToRedeem)
                            {
                                if (pointsBalance >= briefPointsMessageEnablePointsLowerThreshold)
                                {
                                    shoppingCartViewModel.PointsBalanceInfoButtonVisibility = Visibility.Visible;
                                    shoppingCartViewModel.PointsBalanceInsufficientMessageTextVisibility = Visibility.Visible;

                                    if (pointsBalance >= briefPointsMessagePointsUpperThreshold)
                                    {
                                        var pointsTillReward = redeemableItemPointsToRedeem - pointsBalance;

                                        // Update '+10 points for a new release movie.'
                                        shoppingCartViewModel.PointsBalanceInsufficientMessageText = briefPointsMessageEnabled
                                            ? string.Format(Resources.shopping_cart_points_balance_insufficient_message_title_type_text_updated, pointsTillReward, redeemableItemInitialDays)
                                            : string.Format(Resources.shopping_cart_points_balance_insufficient_message_title_type_text, pointsTillReward, redeemableItemInitialDays, redeemableItemTitleType);
                                    }
                                    else
                                    {
                                        // Update '+10 points for up to a 2 night rental.'
                                        shoppingCartViewModel.PointsBalanceInsufficientMessageText =
                                            string.Format(Resources.shopping_cart_points_balance_insufficient_message_text, redeemableItemInitialDays);
                                    }
                                }
                            }
                            else
                            {
                                // Customer has enough points, show balance and enable button.
                                shoppingCartViewModel.PointsBalanceSufficientMessageStackPanelVisibility = Visibility.Visible;
                                // A sufficient balance enables the button. Its click marks a
                                // single redeemable title directly, or opens the member points
                                // screen when several qualify.
                                shoppingCartViewModel.UsePointsButtonEnabled = true;

                                // Qualifying titles will be selected based on the shortest loan period.
                                if (redeemableItems.Count == 1)
                                {
                                    // A single redeemable title gets the title-type message.
                                    // Several get the general message with the cheapest title's
                                    // night count.
                                    shoppingCartViewModel.PointsBalanceSufficientMessageText = briefPointsMessageEnabled
                                        ? string.Format(Resources.shopping_cart_points_balance_sufficient_message_title_type_text_updated, redeemableItemInitialDays)
                                        : string.Format(Resources.shopping_cart_points_balance_sufficient_message_title_type_text, redeemableItemInitialDays, redeemableItemTitleType);
                                }
                                else
                                {
                                    shoppingCartViewModel.PointsBalanceSufficientMessageText =
                                        string.Format(Resources.shopping_cart_points_balance_sufficient_message_text, redeemableItemInitialDays);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// These properties are resolved on every access from the session or the service locator,
        /// so they always reflect the current session and the registered services.
        /// </summary>
        private static IBrowseState BrowseState => Session.Session.Instance.BrowseState;
        private static IIdleTimerService IdleTimerService => ServiceLocator.Instance.GetService<IIdleTimerService>();
        private static IPricingService PricingService => ServiceLocator.Instance.GetService<IPricingService>();
        private static IKioskClientService KioskClientService => ServiceLocator.Instance.GetService<IKioskClientService>();

        /// <summary>
        /// Gives the view model a speech-control factory only when a text-to-speech service exists
        /// and is enabled and the view is found; otherwise OnGetSpeechControl stays unset. The
        /// factory receives GetShoppingCartViewModelFromView itself, so speech reads whichever
        /// model is the DataContext when it runs.
        /// </summary>
        private static void ConfigureTTS(ShoppingCartViewModel shoppingCartViewModel)
        {
            var textToSpeechService = ServiceLocator.Instance.GetService<ITextToSpeechService>();
            var view = GetViewUserControl();

            if (textToSpeechService != null && textToSpeechService.TTSEnabled && view != null)
            {
                shoppingCartViewModel.OnGetSpeechControl = () => ShoppingCartViewTextToSpeech.GetSpeechControl(GetShoppingCartViewModelFromView);
            }
        }

        /// <summary> Gets shopping cart view model from view. </summary>
        /// <returns> The shopping cart view model from view. </returns>
        private static ShoppingCartViewModel GetShoppingCartViewModelFromView()
        {
            var shoppingCartViewUserControl = GetViewUserControl();

            if (shoppingCartViewUserControl != null)
            {
                // Dispatcher.Invoke reads DataContext on the view's UI thread and blocks until it
                // returns, so estimate callbacks on other threads can use it. A DataContext of
                // another type gives null.
                return shoppingCartViewUserControl.Dispatcher.Invoke(() => shoppingCartViewUserControl?.DataContext as ShoppingCartViewModel);
            }

            return null;
        }
    }
}
