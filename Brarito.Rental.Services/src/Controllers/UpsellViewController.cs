/*
 * Drives the upsell view, which offers upgrades for the upsell items in the current rental cart
 * that are still undecided. ConfigureUpsellView stops the general idle timer, then builds the view
 * model in steps: localized texts, button callbacks, one display model per undecided item whose
 * title and product can be found, binding, and finally a 15-second idle timer of its own. A
 * display model's CheckboxVisibility marks it as selected. Upgrade accepts the selected items and
 * rejects the rest. No Thanks and the timeout reject all undecided items and set the
 * do-not-show-again flag. Back removes undecided items. Upgrade, No Thanks and the timeout go back
 * and then open the shopping cart, and CleanupUpsellView removes the view's timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.FunctionContracts;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.Model.Browse;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Pricing;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Services.Session;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;

namespace Brarito.Rental.Services.Controllers
{
    public class UpsellViewController : BaseLoyaltyController
    {
        /// <summary>
        /// The timer name is shared by creation, the expiry handler and CleanupUpsellView; the
        /// duration is in milliseconds.
        /// </summary>
        private class Constants
        {
            public static string UpsellIdleTimerName = "upsell_view_idle_timer";
            public static int UpsellIdleTimerDuration = 15000;
        }


        /// <summary>
        /// Display models are set before the DataContext, and InvalidateRequerySuggested follows
        /// binding so WPF re-checks whether Upgrade can run against the filled list; the idle timer
        /// starts last, once the view is ready.
        /// </summary>
        public static void ConfigureUpsellView(TitleType
            upsellFromTitleType)
        {
            var userControl = GetViewUserControl();
            if (userControl != null)
            {
                // The general application timer is stopped so only this view's own timer can end
                // the view.
                OrchestrationService.StopIdleTimer("idle_timer");
                OrchestrationService.ResetApplicationIdleTimerTimeout();

                var upsellViewModel = new UpsellViewModel
                { UpsellFromTitleType = upsellFromTitleType };

                // configure the view model and text strings
                ConfigureTextAndVisibility(upsellViewModel);
                ConfigureCommands(upsellViewModel);
                ConfigureUpsellProductDisplay(upsellViewModel);
                ConfigureTTS(upsellViewModel);

                userControl.DataContext = upsellViewModel;
                CommandManager.InvalidateRequerySuggested();
                ConfigureUpsellViewIdleTimer(upsellViewModel);
            }
        }

        /// <summary>
        /// Removes the timer created under the same name in ConfigureUpsellViewIdleTimer; the
        /// expiry handler only stops it.
        /// </summary>
        public static void CleanupUpsellView()
        {
            OrchestrationService.RemoveIdleTimer(Constants.UpsellIdleTimerName);
        }

        /// <summary>
        /// Resolved on every access; when the service is not registered the result is null and the
        /// timer steps are skipped.
        /// </summary>
        private static IIdleTimerService IdleTimerService
            => ServiceLocator.Instance.GetService<IIdleTimerService>();

        private static void ConfigureUpsellViewIdleTimer(UpsellViewModel upsellViewModel)
        {
            // On expiry the callback stops the timer first so it cannot fire again, logs, and then
            // handles the view as declined.
            var timer = IdleTimerService?.CreateIdleTimer(Constants.UpsellIdleTimerName);
            timer?.Initialize(Constants.UpsellIdleTimerDuration, () =>
            {
                OrchestrationService.StopIdleTimer(Constants.UpsellIdleTimerName);
                LogHelper.Instance.Log("upsell view: idle timer expired");

                UpsellViewIdleTimerExpired(upsellViewModel);
            });

            timer?.Start();
        }

        private static void ConfigureTTS(UpsellViewModel upsellViewModel)
        {
        }

        private static void ConfigureUpsellProductDisplay(UpsellViewModel upsellViewModel)
        {
            // Called before the items are read below, so any items it adds for this title type are
            // among those shown.
            BaseViewController.RentalShoppingCartService?.CurrentRentalShoppingCart.UpsellInfo.AddMissingUpsellItems(upsellViewModel.UpsellFromTitleType);
            var browseProductList = new List<IKioskProduct>();
            var displayUpsellProductModels = new List<DisplayUpsellProductModel>();

            // Get the Pricing Manager
            var pricingService = ServiceLocator.Instance.GetService<IPricingService>();
            var dataService = ServiceLocator.Instance.GetService<IDataService>();

            List<IUpsellItem> eachUpsellItemList = new List<IUpsellItem>();

            // Only undecided items are taken; if the cart or its upsell info is missing, the list
            // is empty and the view shows no products.
            eachUpsellItemList.AddRange(BaseViewController.RentalShoppingCartService?.CurrentRentalShoppingCart?.UpsellInfo?.Items.Where(x => x.OfferResponse == UpsellItemOfferResponse.Undecided)
                                        ?? new List<IUpsellItem>());

            foreach (IUpsellItem eachUpsellItem in eachUpsellItemList)
            {
                if (eachUpsellItem.OfferResponse == UpsellItemOfferResponse.Undecided)
                {
                    // The upsell item is matched to a cart title by OriginalProductId; an item
                    // with no matching title, or whose title product is not found, is left out, so
                    // fewer models than items can be built.
                    var titleItem = BaseViewController.RentalShoppingCartService?.CurrentRentalShoppingCart?.TitleItems.FirstOrDefault(x => x.ProductId == eachUpsellItem.OriginalProductId);
                    if (titleItem != null)
                    {
                        IKioskProduct titleProduct = null;

                        // The name and image come from the original title, while price and banner
                        // come from the upsell product; Data keeps the upsell item so the button
                        // handlers can record a decision for it.
                        dataService.GetProduct(titleItem.ProductId, true, out titleProduct);

                        if (titleProduct != null)
                        {
                            // get the overlay for the original title
                            DisplayUpsellProductModel displayUpsellProduct = new DisplayUpsellProductModel();
                            displayUpsellProduct.Name = titleProduct.ProductName;
                            displayUpsellProduct.Data = eachUpsellItem;
                            displayUpsellProduct.Image = OrchestrationService.GetProductBitmapImage(titleProduct);
                            displayUpsellProduct.ConfigureForUpsell();

                            // get the title and display information
                            IKioskProduct displayTitleProduct = null;

                            // Use augmented GetProduct so other properties needed for value prop will be populated
                            dataService.GetProduct(eachUpsellItem.UpsellProductId, true, out displayTitleProduct);

                            if (displayTitleProduct != null)
                            {
                                // Only upsell products that were found go into the list later
                                // stored as the browse products shown.
                                browseProductList.Add(displayTitleProduct);
                            }

                            var browseItemTitleProduct = displayTitleProduct as ITitleProduct;

                            // If the upsell product is missing or is not an ITitleProduct, id 0 is
                            // passed to pricing. The first record's InitialNight is formatted as
                            // currency with two decimals, so 3.5 shows as $3.50 under an en-US
                            // culture. With no records, PriceText stays null.
                            IList<IPricingRecord> pricingRecords = pricingService?.GetProductPricingRecords(browseItemTitleProduct?.ProductId ?? 0);
                            IPricingRecord pricingRecord = pricingRecords?.Count > 0 ? pricingRecords[0] : null; ;
                            displayUpsellProduct.PriceText = pricingRecord != null ? $"{pricingRecord.InitialNight:c2}" : null;

                            var bannerType = BannerType.None;

                            #region NOTE - Required Code to set the optional Banner Type
                            bannerType = BrowseFunctions.GetProductBannerType(browseItemTitleProduct, false);
                            #endregion

                            // Parental warning is always off for upsell banners.
                            var parentalWarning = false;

                            BrowseFunctions.ConfigureBanner(displayUpsellProduct, browseItemTitleProduct, parentalWarning, bannerType, BaseViewController.GetViewUserControl());

                            // the border element will show the red border if more than 1 item in the list
                            displayUpsellProduct.CheckboxBorderVisibility = eachUpsellItemList.Count == 1 ? Visibility.Collapsed : Visibility.Visible;

                            // the check box will show the check if if the only item in the list (no border shows on screen)
                            displayUpsellProduct.CheckboxVisibility = eachUpsellItemList.Count == 1 ? Visibility.Visible : Visibility.Collapsed;

                            // save the product
                            displayUpsellProductModels.Add(displayUpsellProduct);
                        }
                    }
                }
            }

            // Update the Upsell products shown in the Browse State (previously updated by the browse view)
            if (!(Session.Session.Instance?.BrowseState is null))
            {
                // Replaces the browse state's shown products with the upsell products, and only
                // when a session and browse state exist.
                Session.Session.Instance.BrowseState.BrowseProductsShown = browseProductList;
            }

            // Assigned after every item is processed, so the view receives the complete list in
            // one step.
            upsellViewModel.DisplayProductModels = displayUpsellProductModels;
        }

        // Sets commands used on this view
        private static void ConfigureCommands(UpsellViewModel upsellViewModel)
        {
            // also configure the on back button click action.
            upsellViewModel.OnBackButtonClicked = () => { ProcessOnBackButtonClicked(upsellViewModel); };

            upsellViewModel.OnNoThanksButtonClicked = () => { ProcessOnNoThanksButtonClicked(upsellViewModel); };

            upsellViewModel.OnUpgradeButtonClicked = () => { ProcessOnUpgradeButtonClicked(upsellViewModel); };

            // Clicking toggles the product between selected (Visible) and unselected (Collapsed);
            // the Upgrade button reads this flag to decide acceptance.
            upsellViewModel.OnCheckBoxClick = (displayUpsellProductModel) => {
                displayUpsellProductModel.CheckboxVisibility = (displayUpsellProductModel.CheckboxVisibility == Visibility.Collapsed) ? Visibility.Visible : Visibility.Collapsed;
                ProcessWPFHit();
            };

            // Upgrade is enabled only while at least one product is checked: a single product
            // starts checked and enabled, while several start unchecked and disabled until one is
            // ticked.
            upsellViewModel.OnCanExecuteUpgradeButton = () =>
            {
                return upsellViewModel.DisplayProductModels.Any(x => x.CheckboxVisibility == Visibility.Visible);
            };
        }

        #region Button Event Processing

        /****************************************************************************************************
        Process the Upgrade Button Press including logging and analytics
        ****************************************************************************************************/
        private static void ProcessOnUpgradeButtonClicked(UpsellViewModel upsellViewModel)
        {
            // Only UHD gets the 4k analytics name; every other title type is logged under the
            // blu_ray name.
            string buttonName;
            switch (upsellViewModel.UpsellFromTitleType)
            {
                case TitleType.UHD:
                    buttonName = "4k_upsell_upgrade_button";
                    break;
                default:
                    buttonName = "blu_ray_upsell_upgrade_button";
                    break;
            }
            BaseViewController.AnalyticsService?.AddButtonPressEvent("UpsellUpgrade", buttonName);

            //
            // update the offer response on all the remaining items
            //
            if (upsellViewModel?.DisplayProductModels != null)
            {
                // Example: with two undecided products where only the first is checked, the first
                // item is set to Accepted and the second to Rejected; items left out of the
                // display are rejected by the call after this loop.
                foreach (var eachProduct in upsellViewModel.DisplayProductModels)
                {
                    if (eachProduct.Data is IUpsellItem item)
                    {
                        if (item.OfferResponse == UpsellItemOfferResponse.Undecided)
                        {
                            // is checkbox showing?
                            if (eachProduct.CheckboxVisibility == Visibility.Visible)
                            {
                                // set the offer response to accepted - checkbox showing
                                BaseViewController.RentalShoppingCartService?.CurrentRentalShoppingCart?.UpsellInfo.SetUpsellOffer(item.OriginalProductId, UpsellItemOfferResponse.Accepted);
                            }
                            else
                            {
                                // set the offer response to rejected - not showing
                                BaseViewController.RentalShoppingCartService?.CurrentRentalShoppingCart?.UpsellInfo.SetUpsellOffer(item.OriginalProductId, UpsellItemOfferResponse.Rejected);
                            }
                        }
                    }
                }
            }

            // so go through the whole list and reject all of them that are undecided - those that get to gba will get treated as 'no thanks'
            BaseViewController.RentalShoppingCartService?.CurrentRentalShoppingCart?.UpsellInfo.RejectUndecidedUpsellItems();

            // move on
            OrchestrationService.ViewGoBackSafe("upsell_view upgrade button click");
            // The upsell view is left before the shopping cart view is opened.
            ShoppingCartViewFunctions.ViewShoppingCart();
        }

        /****************************************************************************************************
        Process the Back Button Press including logging and analytics
        ****************************************************************************************************/
        private static void ProcessOnBackButtonClicked(UpsellViewModel upsellViewModel)
        {
            string buttonName;
            switch (upsellViewModel.UpsellFromTitleType)
            {
                case TitleType.UHD:
                    buttonName = "4k_upsell_cancel_button";
                    break;
                default:
                    buttonName = "blu_ray_upsell_back_button";
                    break;
            }
            // Unlike the other exits, Back sends analytics under UpsellBack and does not open the
            // cart.
            BaseViewController.AnalyticsService?.AddButtonPressEvent("UpsellBack", buttonName);
            // Undecided items are removed rather than rejected, and the do-not-show-again flag is
            // not set, so the offer can be built again for these titles.
            BaseViewController.RentalShoppingCartService?.CurrentRentalShoppingCart?.UpsellInfo.RemoveUndecidedUpsellItems();
            OrchestrationService.ViewGoBackSafe("upsell_view");
        }

        /****************************************************************************************************
        Process the No Thanks Button Press including logging and analytics
        ****************************************************************************************************/
        private static void ProcessOnNoThanksButtonClicked(UpsellViewModel upsellViewModel)
        {
            string buttonName;
            switch (upsellViewModel.UpsellFromTitleType)
            {
                case TitleType.UHD:
                    buttonName = "4K_upsell_no_thanks_button";
                    break;
                default:
                    buttonName = "blu_ray_upsell_no_thanks_button";
                    break;
            }

            // Checkbox state is ignored here: every undecided item is rejected, including checked
            // ones.
            BaseViewController.AnalyticsService?.AddButtonPressEvent("UpsellNoThanks", buttonName);

            //
            // reject all of the upsell items
            //
            BaseViewController.RentalShoppingCartService?.CurrentRentalShoppingCart?.UpsellInfo.RejectUndecidedUpsellItems();

            // set the DoNotAskAgain flag so that we never ask again.
            BaseViewController.RentalShoppingCartService?.CurrentRentalShoppingCart.UpsellInfo.SetDoNotShowAgain(upsellViewModel.UpsellFromTitleType, true);

            // move on
            OrchestrationService.ViewGoBackSafe("upsell_view no thanks button click");
            ShoppingCartViewFunctions.ViewShoppingCart();
        }

        /****************************************************************************************************
        Process the Idle Timer Expiration
        ****************************************************************************************************/
        private static void UpsellViewIdleTimerExpired(UpsellViewModel upsellViewModel)
        {
            // assume the users does not want it.

            //
            // reject all of the upsell items
            //
            BaseViewController.RentalShoppingCartService?.CurrentRentalShoppingCart?.UpsellInfo.RejectUndecidedUpsellItems();

            // set the DoNotAskAgain flag so that we never ask again.
            BaseViewController.RentalShoppingCartService?.CurrentRentalShoppingCart.UpsellInfo.SetDoNotShowAgain(upsellViewModel.UpsellFromTitleType, true);

            // move on
            OrchestrationService.ViewGoBackSafe("upsell_view timer expired");
            // The outcome is the same as No Thanks, but no analytics button event is recorded.
            ShoppingCartViewFunctions.ViewShoppingCart();
        }
        #endregion

        /****************************************************************************************************
        Configure the text of items on the form.
        ****************************************************************************************************/
        private static void ConfigureTextAndVisibility(UpsellViewModel upsellViewModel)
        {
            OrchestrationService.SetCurrentUICulture();
            // Keys are built from the enum name, so TitleType.UHD reads upsell_from_UHD_title;
            // GetString returns null for a missing key, leaving that text null.
            string titleTextKey = $"upsell_from_{upsellViewModel.UpsellFromTitleType}_title";
            upsellViewModel.TitleText = Resources.ResourceManager.GetString(titleTextKey);

            string messageTextKey = $"upsell_from_{upsellViewModel.UpsellFromTitleType}_message";
            upsellViewModel.MessageText = Resources.ResourceManager.GetString(messageTextKey);

            string message2TextKey = $"upsell_from_{upsellViewModel.UpsellFromTitleType}_message2";
            upsellViewModel.Message2Text = Resources.ResourceManager.GetString(message2TextKey);

            // Button captions use fixed resource properties, read under the culture set at the top
            // of this method.
            upsellViewModel.BackButtonText = Resources.back_button;
            upsellViewModel.NoThanksButtonText = Resources.no_thanks_button;
            upsellViewModel.UpgradeButtonText = Resources.upgrade;
        }
    }
}
