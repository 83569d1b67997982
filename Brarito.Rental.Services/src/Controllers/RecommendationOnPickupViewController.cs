using Brarito.Core;
using Brarito.HardwareServices.ComponentModel;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.PickupWorkflow;
using Brarito.KioskEngine.Configuration;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Browse;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Pricing;
using Brarito.Rental.Model.Profile;
using Brarito.Rental.Model.Reservation;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Services.Session;
using Brarito.Rental.UI;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.UI.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Brarito.Rental.Services.Controllers
{
    public class RecommendationOnPickupViewController : BaseLoyaltyController
    {
        private static object _lockObject = new object();

        /// <summary>A reference to the reservation that was redeemed for the recommendation on pickup view</summary>
        private static IReservationDetails _reservationValues = null;

        private static RentalShoppingCartChanged ShoppingCartChangeEventHandler = null;

        private class Constants
        {
            public static string RecommendationOnPickupIdleTimerName = "recommendation_on_pickup_idle_timer";
            public static int RecommendationOnPickupIdleTimerDuration = 40000;
        }

        /// <summary>Configure the recommendation on pickup view</summary>
        public static void ConfigureView()
        {
            FrameworkElement recommendationOnPickupViewUserControl = GetViewUserControl();
            if (recommendationOnPickupViewUserControl != null)
            {
                // idle screen is not allowed in this view
                OrchestrationService.StopIdleTimer("idle_timer");

                //Create the data model for the RecommendationOnPickupView
                var recommendationOnPickupViewModel = new RecommendationOnPickupViewModel();

                OrchestrationService.SetCurrentUICulture();

                //Configure the shopping cart control on the view
                ConfigureShoppingCart(recommendationOnPickupViewModel, false);

                // The reservation reference is only known after ConfigureShoppingCart has filled
                // the cart, so this check must follow it; without a reference the view re-enables
                // the general idle timer and starts a fresh rental session instead of showing the
                // view.
                if (string.IsNullOrEmpty(_reservationValues?.ReferenceNumber))
                {
                    LogHelper.Instance.Log("No reservation found for mod resv pickup, aborting reservation pickup.");

                    // restart the idle timer
                    OrchestrationService.StartIdleTimer("idle_timer");

                    // reset the session
                    var rv = ServiceLocator.Instance.GetService<IBraritoRental>();
                    rv?.CloseOpenSessionAndStartNewRentalSession();

                    return;
                }

                // Set up change handler for the shopping cart control
                ConfigureShoppingCartChangeHandler();

                // Generate the list of titles to recommend
                ConfigureRecommendedTitlesBrowse(recommendationOnPickupViewModel);

                ConfigureTextAndVisibility(recommendationOnPickupViewModel);
                ConfigureCommands(recommendationOnPickupViewModel);

                // idle screen is allowed to display in this view
                ConfigureRecommendationOnPickupViewIdleTimer();

                recommendationOnPickupViewUserControl.DataContext = recommendationOnPickupViewModel;
                // Forces WPF to re-evaluate CanExecute on commands bound to the new DataContext,
                // so the buttons reflect the new model at once.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        private static IIdleTimerService IdleTimerService => ServiceLocator.Instance.GetService<IIdleTimerService>();

        private static void ConfigureRecommendationOnPickupViewIdleTimer()
        {
            var idleTimer = IdleTimerService?.CreateIdleTimer(Constants.RecommendationOnPickupIdleTimerName);

            // The timer fires after Constants.RecommendationOnPickupIdleTimerDuration
            // milliseconds, that is 40000 ms = 40 seconds of inactivity.
            idleTimer?.Initialize(Constants.RecommendationOnPickupIdleTimerDuration, () =>
             {
                 // The timer is stopped first so the prompt is shown once per expiry and does not
                 // fire again while it is open.
                 OrchestrationService.StopIdleTimer(Constants.RecommendationOnPickupIdleTimerName);

                 LogHelper.Instance.Log("recommendation on pickup view: idle timer expired");

                 var viewService = ServiceLocator.Instance.GetService<IViewService>();
                 // The prompt is shown only while this view is on top of the view stack; if the
                 // customer has already moved on, expiry only logs.
                 if (viewService?.Peek() == "recommendation_on_pickup_view")
                 {
                     // do the timeout logic
                     MessagePopupViewController.ShowRecommendationOnPickupPrompt(() =>
                     {
                         // navigate back to the view, not restarting the idle screen
                         OrchestrationService.ViewGoBackSafe("recommendation on pickup prompt timed out");
                         // Prompt timeout and the vend-reserved option act the same: close the
                         // prompt, then pick up only the reserved titles.
                         PickupOnlyReservedTitlesFromTimeoutDialog();
                     }, () =>
                     {
                         // navigate back to the view, not restarting the idle screen
                         OrchestrationService.ViewGoBackSafe("recommendation on pickup prompt - vend only reserved titles");
                         PickupOnlyReservedTitlesFromTimeoutDialog();
                     }, () =>
                     {
                         if (AnalyticsService != null)
                         {
                             AnalyticsService.AddButtonPressEvent("RecommendationOnPickupKeepBrowsing");
                         }
                         // unconditionally close the prompt
                         OrchestrationService.ViewGoBackSafe("recommendation on pickup prompt - keep browsing");
                         OrchestrationService.StartIdleTimer(Constants.RecommendationOnPickupIdleTimerName);
                     });
                 }
             });

            idleTimer?.Start();
        }

        /// <summary>
        /// Method to pickup only the reserved titles from the timeout popup.
        /// </summary>
        private static void PickupOnlyReservedTitlesFromTimeoutDialog()
        {
            // When the reservation is authorized at pickup, every walk-up title the customer added
            // is dropped before authorizing, so only reserved titles are charged and vended.
            var recommendationOnPickupViewModel = GetRecommendationOnPickupViewModelFromView();
            if (_reservationValues.AuthorizeAtPickup)
            {
                // Remove the added titles if we are only authorizing at pickup
                foreach (IRentalShoppingCartTitleItem eachItem in RentalShoppingCart.TitleItems.Where(i => i.SourceType == ItemSourceType.WalkUp).ToList())
                {
                    RentalShoppingCart.RemoveItem(eachItem, false);
                }

                // Put any MDV titles back in the shopping cart
                if (recommendationOnPickupViewModel != null)
                {
                    AddSecondaryMdvDiscsBackToShoppingCart(RentalShoppingCart, recommendationOnPickupViewModel);
                }

                // Authorize the reservation at pickup
                ReservationFunctions.InvokeAuthorizeOnPickupCallback(_reservationValues?.ReferenceNumber, false);
            }
            else
            {
                // Put any MDV titles back in the shopping cart
                if (recommendationOnPickupViewModel != null)
                {
                    AddSecondaryMdvDiscsBackToShoppingCart(RentalShoppingCart, recommendationOnPickupViewModel);
                }

                // Vend the reservation - if it included Blu-Rays, give the user a chance to upgrade to Blu-Ray
                ReservationFunctions.InvokeVendOnlyReservedTitlesCallback(_reservationValues?.EmailAddress, _reservationValues?.ReferenceNumber);
            }
        }

        /// <summary>
        /// Method to generate the recommended titles
        /// </summary>
        /// <param name="recommendationOnPickupViewModel"></param>
        private static void ConfigureRecommendedTitlesBrowse(RecommendationOnPickupViewModel recommendationOnPickupViewModel)
        {
            LogHelper.Instance.Log("RecommendationOnPickupController.ConfigureRecommendedTitlesBrowse");

            // Determine if the cart contains any blu-rays
            bool containsBluray = RentalShoppingCart?.TitleItems.Any(x => x.SourceType == ItemSourceType.RADS && x.TitleType == TitleType.BluRay) ?? false;

            // Populate the excluded products list with the history title IDs from the shopping cart
            List<long> excludeProducts = new List<long>();
            // Titles in the customer's history and titles already reserved are passed on as
            // exclusions so they are never suggested.
            _reservationValues?.HistoryTitleIds.ForEach(x => { excludeProducts.Add(x); });

            // Exclude the products already existing in the shopping cart
            excludeProducts.AddRange(RentalShoppingCart?.TitleItems.Where(x => x.SourceType == ItemSourceType.RADS).Select(x => x.ProductId));

            // The same list is stored as the products shown for this browse state and is the only
            // source of the tiles below.
            var recommendations = GenerateRecommendations(containsBluray, excludeProducts);

            if (Session.Session.Instance?.BrowseState != null)
            {
                Session.Session.Instance.BrowseState.BrowseProductsShown = recommendations;
            }

            //Setup the browse control for the recommendation on pickup view
            BrowseControlModel recommendationOnPickupBrowseControlModel = new BrowseControlModel
            {
                RowCount = 1,
                ColumnCount = 6,
                BrowseItemMargin = new Thickness(6, 18, 6, 8),
                ShowBorderItems = false,
                BorderShadowVisibility = Visibility.Collapsed,
                ShowNoResultsMessage = false,
                PageNumberVisibility = Visibility.Collapsed
            };

            // Add the OnAddBrowseItemModel handler
            recommendationOnPickupBrowseControlModel.OnAddBrowseItemModel += new BrowseItemModelEvent(BrowseProductControl_OnAddDisplayProductModel);

            // Generate the display product model data from the recommendations
            recommendationOnPickupBrowseControlModel.BrowseItems = CreateBrowseItemsFromKioskProducts(recommendations);

            // Create the browse product display user controls
            for (int i = 0; i < recommendationOnPickupBrowseControlModel.RowCount * recommendationOnPickupBrowseControlModel.ColumnCount * 3; i++)
            {
                recommendationOnPickupBrowseControlModel.BrowseControls.Add(new DisplayProductWithTextFooterUserControl()
                {
                    Name = string.Format("product_{0}", i + 1),
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                });
            }

            // Set the browse control model on the view model
            recommendationOnPickupViewModel.BrowseProductControlModel = recommendationOnPickupBrowseControlModel;
        }

        private static void ConfigureShoppingCartChangeHandler()
        {
            // The handler is held in a static field so it is subscribed at most once across
            // repeated ConfigureView calls and can be detached by the same delegate instance in
            // CleanupRecommendationOnPickupView.
            if (ShoppingCartChangeEventHandler == null)
            {
                ShoppingCartChangeEventHandler = new RentalShoppingCartChanged(CurrentRentalShoppingCart_OnChange);
                RentalShoppingCart.OnChange += ShoppingCartChangeEventHandler;
            }
        }

        private static IRentalShoppingCart RentalShoppingCart => BaseViewController.RentalShoppingCartService?.CurrentRentalShoppingCart;

        public static void CleanupRecommendationOnPickupView()
        {
            // Remove the idle timer
            OrchestrationService.RemoveIdleTimer(Constants.RecommendationOnPickupIdleTimerName);

            if (RentalShoppingCart != null && ShoppingCartChangeEventHandler != null)
            {
                try
                {
                    // Any exception from detaching is swallowed so the rest of the cleanup still
                    // runs; the field is cleared either way, allowing the next ConfigureView to
                    // subscribe again.
                    RentalShoppingCart.OnChange -= ShoppingCartChangeEventHandler;
                }
                catch
                {
                    // Do nothing here.
                }

                ShoppingCartChangeEventHandler = null;
            }
        }

        private static RecommendationOnPickupViewModel GetRecommendationOnPickupViewModelFromView()
        {
            FrameworkElement recommendationOnPickupViewUserControl = GetViewUserControl();

            // The DataContext is a dependency property owned by the UI thread, so it is read
            // through the control's Dispatcher; OnChange may be raised from another thread.
            return recommendationOnPickupViewUserControl?.Dispatcher.Invoke(() => recommendationOnPickupViewUserControl?.DataContext as RecommendationOnPickupViewModel);
        }

        /// <summary>Handles the OnChange event for the shopping cart</summary>
        /// <param name="rentalShoppingCart"></param>
        private static void CurrentRentalShoppingCart_OnChange(IRentalShoppingCart rentalShoppingCart)
        {
            // Update the BrowseProductControl and the PricingControl based on what's in the new ShoppingCart
            var recommendationOnPickupViewModel = GetRecommendationOnPickupViewModelFromView();
            // Changes made while IsViewUpdatingCart is true are skipped, because the view itself
            // is rewriting the cart and rebuilds the controls at the end of that update; reacting
            // here would recurse into ConfigureShoppingCart.
            if (recommendationOnPickupViewModel != null && !recommendationOnPickupViewModel.IsViewUpdatingCart)
            {
                //Configure the shopping cart control when the shopping cart has been modified
                ConfigureShoppingCart(recommendationOnPickupViewModel, false);
                ConfigureTextAndVisibility(recommendationOnPickupViewModel);

                // Configure the browse control model to update the state of the browse item in the browse control
                if (recommendationOnPickupViewModel?.BrowseProductControlModel?.BrowseItems != null)
                {
                    UpdateDisplayProductModels(recommendationOnPickupViewModel.BrowseProductControlModel.BrowseItems);
                }
            }
        }

        private static void UpdateDisplayProductModels(List<IBrowseItemModel> displayProductModels)
        {
            foreach (IBrowseItemModel eachItem in displayProductModels)
            {
                if (eachItem is DisplayProductWithTextFooterModel displayProductModel)
                {
                    ConfigureDisplayProductModel((eachItem as DisplayProductWithTextFooterModel).Data as IKioskProduct, displayProductModel);
                }
            }
        }

        private static List<IBrowseItemModel> CreateBrowseItemsFromKioskProducts(List<IKioskProduct> kioskProducts)
        {
            List<IBrowseItemModel> displayProductModelCollection = new List<IBrowseItemModel>();

            if (kioskProducts != null)
            {
                foreach (var eachKioskProduct in kioskProducts)
                {
                    DisplayProductWithTextFooterModel displayProductModel = new DisplayProductWithTextFooterModel
                    {
                        Name = eachKioskProduct.ProductName,
                        Data = eachKioskProduct,
                        Image = OrchestrationService.GetProductBitmapImage(eachKioskProduct),
                        LockAspectRatio = true
                    };
                    ConfigureDisplayProductModel(eachKioskProduct, displayProductModel);

                    displayProductModelCollection.Add(displayProductModel);
                }
            }

            return displayProductModelCollection;
        }

        private static void ConfigureDisplayProductModel(IKioskProduct eachKioskProduct, DisplayProductWithTextFooterModel browseItemModel)
        {
            //Configure the display product model for the browse control
            browseItemModel.ConfigureForBrowse();

            ITitleProduct titleProduct = eachKioskProduct as ITitleProduct;

            // A title can be added only when it is not already in the cart and the cart is not
            // full; a missing cart yields false for both, so no add button is shown.
            bool canAdd = !(RentalShoppingCart?.HasTitleItem(titleProduct.ProductId) ?? true) &&
                    !(RentalShoppingCart?.IsFull ?? true);

            // Determine the state of the display product model based on the shopping cart
            browseItemModel.CanAdd = canAdd;
            // Titles that cannot be added are dimmed to 40% opacity and lose their corner add
            // button.
            browseItemModel.ImageOpacity = (canAdd ? 1 : 0.4);
            browseItemModel.CornerAddButtonVisibility = canAdd ? Visibility.Visible : Visibility.Collapsed;

            // Set the style on the add button
            browseItemModel.AddButtonStyle = WPFFunctions.GetStyle(GetViewUserControl(), "classic_rubine_button_style");

            // Set the font style on the item
            browseItemModel.FooterTextStyle = WPFFunctions.GetStyle(GetViewUserControl(), "font_gray_montserrat_medium_16");
            if (RentalShoppingCart?.HasTitleItem(titleProduct.ProductId) ?? false)
            {
                // Set the footer text if it's in the cart already
                browseItemModel.FooterText = UI.Properties.Resources.in_cart;
            }
            else
            {
                var pricingService = ServiceLocator.Instance.GetService<IPricingService>();

                // Get the pricing records for the item
                IList<IPricingRecord> pricingRecords = pricingService?.GetProductPricingRecords(titleProduct?.ProductId ?? 0);

                // Set the footer text
                IPricingRecord pricingRecord = pricingRecords != null ? (pricingRecords.Count > 0 ? pricingRecords[0] : null) : null;
                browseItemModel.FooterText = pricingRecord != null ? string.Format("{0:c2} / {1}", pricingRecord.InitialNight, UI.Properties.Resources.night) : null;
            }

            BannerType bannerType = BannerType.None;

            // Determine the type of banner to show on the browse item
            bannerType = BrowseFunctions.GetProductBannerType(titleProduct, false);

            bool isPackage = false;

            // Configure the banner for the browse item
            BrowseFunctions.ConfigureBanner(browseItemModel, titleProduct, isPackage, bannerType, GetViewUserControl());
        }

        private static void BrowseProductControl_OnAddDisplayProductModel(IBrowseItemModel browseItemModel, object parameter)
        {
            // Registers the touch as user activity before the title is added.
            BaseViewController.ProcessWPFHit();

            ITitleProduct titleProduct = browseItemModel.Data as ITitleProduct;
            if (titleProduct != null)
            {
                // Added titles are marked WalkUp so they can be told apart from reserved RADS
                // items, priced, and removed on the idle-timeout path.
                BrowseFunctions.AddProductToCart(new AddProductToCartParameters
                {
                    TitleProduct = titleProduct,
                    IsPurchase = false,
                    PricingRecord = null,
                    ItemSourceType = ItemSourceType.WalkUp,
                    BraritoPlusBenefitId = null
                });
            }
        }

        /// <summary>
        /// Generates the recommended list for the mod res pickup but does not add them to the kiosk's shopping cart
        /// </summary>
        /// <param name="includeBluray">A value indicating whether Blu-Ray titles may be recommended</param>
        /// <param name="excludeProducts">The product IDs that must not be recommended</param>
        /// <returns>The list of IKioskProducts that should be the list to display on the kiosk</returns>
        public static List<IKioskProduct> GenerateRecommendations(bool includeBluray, List<long> excludeProducts)
        {
            List<IKioskProduct> returnCollection = new List<IKioskProduct>();

            LogHelper.Instance.Log("Generating recommendation list on top 20");
            //Get the recently rented products
            var dataService = ServiceLocator.Instance.GetService<IDataService>();
            if (dataService != null)
            {
                // Products that are never recommended
                List<long> invalidIDs = new List<long>() { 1139 };

                invalidIDs.AddRange(excludeProducts);

                // Products come back sorted by recent rentals and without the excluded ids; the
                // filter below keeps only rentable, in-stock DVDs, plus Blu-rays when
                // includeBluray is true.
                dataService.GetProducts(BrowseViewFilter.None, TitleFamily.None, TitleType.None, BrowseSort.RecentRentalsOverTimeFrame, 1093, null, null, invalidIDs, true, null, null, out List<IKioskProduct> productCollection);

                List<IKioskProduct> filteredKioskProducts = new List<IKioskProduct>();
                foreach (IKioskProduct eachItem in productCollection)
                {
                    ITitleProduct titleProduct = eachItem as ITitleProduct;
                    if (titleProduct != null && titleProduct.IsAvailable && titleProduct.InStock && !titleProduct.SellThruNew && !titleProduct.DoNotRent && titleProduct.KioskProductType != KioskProductType.NotForSale)
                    {
                        if (titleProduct.TitleType == TitleType.DVD || titleProduct.TitleType == TitleType.BluRay)
                        {
                            if (includeBluray || titleProduct.TitleType == TitleType.DVD)
                            {
                                filteredKioskProducts.Add(eachItem);
                            }
                        }
                    }
                }

                filteredKioskProducts.Sort(delegate (IKioskProduct x, IKioskProduct y)
                {
                    ITitleProduct item1 = x as ITitleProduct;
                    ITitleProduct item2 = y as ITitleProduct;

                    // Items that are not title products sort first; after filtering every item
                    // here is a title product.
                    if (item1 == null)
                        return -1;
                    else if (item2 == null)
                        return 1;

                    // Sort by title type descending, then by merchandise date and product id
                    int comparedValue = item1.TitleType.CompareTo(item2.TitleType) * -1;

                    if (comparedValue == 0)
                    {
                        comparedValue = item1.MerchandiseDate.CompareTo(item2.MerchandiseDate);

                        if (comparedValue == 0)
                        {
                            comparedValue = item1.ProductId.CompareTo(item2.ProductId);
                        }
                    }

                    return comparedValue;
                });

                // At most six titles are returned, one per column of the recommendation row; an
                // empty list is returned when the data service is missing.
                returnCollection.AddRange(filteredKioskProducts.Take(6));
            }

            foreach (IKioskProduct eachItem in returnCollection)
            {
                ITitleProduct titleProduct = eachItem as ITitleProduct;
                LogHelper.Instance.Log($"recommendation list: adding {titleProduct?.ProductId}");
            }

            return returnCollection;
        }

        /// <summary>
        /// Configure the commands on the view model for the RecommendationOnPickup view
        /// </summary>
        /// <param name="recommendationOnPickupViewModel"></param>
        private static void ConfigureCommands(RecommendationOnPickupViewModel recommendationOnPickupViewModel)
        {
            recommendationOnPickupViewModel.OnPickupButtonClicked = () =>
            {
                // The shared lock and HasPickupOrPayActionExecuted together let only one of Pickup
                // or Pay run, once, even if buttons are tapped repeatedly.
                LockHelper.TryLockObject(_lockObject, () =>
                {
                    // Check HasPickupOrPayActionExecuted to make sure only one of the actions can be taken.
                    if (!recommendationOnPickupViewModel.HasPickupOrPayActionExecuted)
                    {
                        // Set this to true to make sure this block won't get executed again when the user accidentally clicks more than once.
                        recommendationOnPickupViewModel.HasPickupOrPayActionExecuted = true;
                        AnalyticsService?.AddButtonPressEvent("RecommendationOnPickupPickup");

                        // Put any MDV titles back in the shopping cart
                        AddSecondaryMdvDiscsBackToShoppingCart(RentalShoppingCart, recommendationOnPickupViewModel);

                        if (_reservationValues.AuthorizeAtPickup)
                        {
                            // false here and true on Pay tells the authorize-at-pickup callback
                            // whether the customer chose Pay.
                            ReservationFunctions.InvokeAuthorizeOnPickupCallback(_reservationValues?.ReferenceNumber, false);
                        }
                        else
                        {
                            // Vend the reservation - if it included Blu-Rays, give the user a chance to upgrade to Blu-Ray
                            ReservationFunctions.InvokeVendOnlyReservedTitlesCallback(_reservationValues?.EmailAddress, _reservationValues?.ReferenceNumber);
                        }
                    }
                    else
                    {
                        LogHelper.Instance.Log($"RecommendationOnPickupViewController.OnPickupButtonClicked Pickup button not pressed because it was disabled.");
                    }
                }, "RecommendationOnPickupViewController.OnPickupButtonClicked");
            };

            recommendationOnPickupViewModel.OnPayButtonClicked = () =>
            {
                LockHelper.TryLockObject(_lockObject, () =>
                {
                    // Check HasPickupOrPayActionExecuted to make sure only one of the actions can be taken.
                    if (!recommendationOnPickupViewModel.HasPickupOrPayActionExecuted)
                    {
                        // Set this to true to make sure this block won't get executed again when the user accidentally clicks more than once.
                        recommendationOnPickupViewModel.HasPickupOrPayActionExecuted = true;
                        AnalyticsService?.AddButtonPressEvent("RecommendationOnPickupPay");

                        // Put any MDV titles back in the shopping cart
                        AddSecondaryMdvDiscsBackToShoppingCart(RentalShoppingCart, recommendationOnPickupViewModel);

                        if (_reservationValues.AuthorizeAtPickup)
                        {
                            ReservationFunctions.InvokeAuthorizeOnPickupCallback(_reservationValues?.ReferenceNumber, true);
                        }
                        else
                        {
                            // Without authorize-at-pickup, Pay goes through the reservation
                            // authorization callback, which covers the walk-up titles added.
                            ReservationFunctions.InvokeReservationAuthorizeCallback(_reservationValues?.EmailAddress, _reservationValues?.ReferenceNumber);
                        }
                    }
                    else
                    {
                        LogHelper.Instance.Log($"RecommendationOnPickupViewController.OnPayButtonClicked Pay button not pressed because it was disabled.");
                    }
                }, "RecommendationOnPickupViewController.OnPayButtonClicked");
            };

            recommendationOnPickupViewModel.OnTermsAndPrivacyButtonClicked = () =>
            {
                HelpViewController.ShowTermsAndConditions(null); //Passing null because functionality is the same for loyalty and non-loyalty users.
            };
        }

        /// <summary>
        /// Method to configure the contents of the shopping cart
        /// </summary>
        /// <param name="recommendationOnPickupViewModel"></param>
        /// <param name="clearCart"></param>
        private static void ConfigureShoppingCart(RecommendationOnPickupViewModel recommendationOnPickupViewModel, bool clearCart)
        {
            IRentalShoppingCart rentalShoppingCart = RentalShoppingCart;
            if (rentalShoppingCart != null)
            {
                // The view model is the lock so that this rebuild and the re-adding of secondary
                // multi-disc items never interleave; IsViewUpdatingCart is set inside the lock and
                // reset in finally, so the cart OnChange handler ignores the changes made here and
                // is not suppressed afterwards, even if a step throws.
                lock (recommendationOnPickupViewModel)
                {
                    try
                    {
                        // must do this to disable cart change events while we're updating the shopping cart
                        recommendationOnPickupViewModel.IsViewUpdatingCart = true;

                        // Populate the shopping cart with the items being reserved
                        PopulateShoppingCartWithReservationItems(rentalShoppingCart, clearCart, recommendationOnPickupViewModel);

                        // must set this to true or the suggestions will be disabled if the rentals remaining !== rentalcount in the cart
                        rentalShoppingCart.PickupRecommendationsShown = true;

                        //Configure the shopping cart control when the shopping cart has been modified
                        ConfigureShoppingCartControl(recommendationOnPickupViewModel);
                    }
                    finally
                    {
                        recommendationOnPickupViewModel.IsViewUpdatingCart = false;
                    }
                }
            }
        }

        /// <summary>
        /// Method to populate the shopping cart with items to reserve
        /// </summary>
        /// <param name="rentalShoppingCart"></param>
        /// <param name="clearCart"></param>
        /// <param name="recommendationOnPickupViewModel"></param>
        private static void PopulateShoppingCartWithReservationItems(IRentalShoppingCart rentalShoppingCart, bool clearCart, RecommendationOnPickupViewModel recommendationOnPickupViewModel)
        {
            // This replaces the static reservation on every cart rebuild, including each OnChange,
            // so later steps always read the reservation matching the current cart; a null result
            // becomes an empty ReservationDetails so that dereferences such as AuthorizeAtPickup
            // do not throw.
            _reservationValues = ReservationFunctions.PopulateShoppingCartWithReservationItems(rentalShoppingCart, null, clearCart);
            if (_reservationValues == null)
            {
                _reservationValues = new ReservationDetails();
                LogHelper.Instance.Log("RecommendationOnPickupViewController.PopulateShoppingCartWithReservationItems reservationInfo is null.", LogEntryType.Error);
            }

            // ignore multi-disc non-first discs and remove them from the cart
            var discsToRemove = rentalShoppingCart.TitleItems.Where(i => i.MultiDisc && i.DiscNumber > 1).ToList();

            // remove them
            foreach (var disc in discsToRemove)
            {
                rentalShoppingCart.RemoveItem(disc, false);
            }

            // we'll add them back in later
            recommendationOnPickupViewModel.SecondaryMdvDiscs = discsToRemove;
        }

        private static void AddSecondaryMdvDiscsBackToShoppingCart(IRentalShoppingCart rentalShoppingCart, RecommendationOnPickupViewModel recommendationOnPickupViewModel)
        {
            lock (recommendationOnPickupViewModel)
            {
                try
                {
                    // must do this to disable cart change events while we're updating the shopping cart
                    recommendationOnPickupViewModel.IsViewUpdatingCart = true;

                    // If there are any secondary MDV discs in the list, put them back
                    if (recommendationOnPickupViewModel.SecondaryMdvDiscs != null)
                    {
                        foreach (IRentalShoppingCartTitleItem item in recommendationOnPickupViewModel.SecondaryMdvDiscs)
                        {
                            // Adding items back under IsViewUpdatingCart keeps the OnChange
                            // handler from rebuilding the cart, which would strip these discs out
                            // again.
                            rentalShoppingCart.AddItem(item);
                        }
                        // Clearing the list makes a second call add nothing, so the discs are
                        // never added twice.
                        recommendationOnPickupViewModel.SecondaryMdvDiscs = null;
                    }
                }
                finally
                {
                    recommendationOnPickupViewModel.IsViewUpdatingCart = false;
                }
            }
        }

        private static void ConfigureShoppingCartControl(RecommendationOnPickupViewModel recommendationOnPickupViewModel)
        {
            if (recommendationOnPickupViewModel != null)
            {
                //Create the browse control model that will be the shopping cart
                BrowseControlModel recommendationOnPickupShoppingCartControlModel = new BrowseControlModel
                {
                    BackgroundColor = Colors.Transparent,
                    ShowBorderItems = false,
                    PageNumberVisibility = Visibility.Collapsed,
                    BorderShadowVisibility = Visibility.Collapsed,
                    Margin = new Thickness(0, 0, 0, 8),
                    BrowseItemMargin = new Thickness(16, 12, 16, 0),
                    RowCount = 1,
                    ColumnCount = 5
                };

                // Create the browse product display user controls
                for (int i = 0; i < RentalShoppingCart.MaximumCapacity; i++)
                {
                    recommendationOnPickupShoppingCartControlModel.BrowseControls.Add(
                        new DisplayProductWithTextFooterUserControl()
                        {
                            Name = string.Format("shopping_cart_product_{0}", i + 1),
                            HorizontalAlignment = HorizontalAlignment.Center,
                            VerticalAlignment = VerticalAlignment.Center
                        }
                        );
                }

                // Add the OnCancelBrowseItemModel handler
                recommendationOnPickupShoppingCartControlModel.OnCancelBrowseItemModel += ShoppingCartControl_OnCancelDisplayProductModel;

                // Create the browse items from the shopping cart
                recommendationOnPickupShoppingCartControlModel.BrowseItems = CreateBrowseItemsFromCartItems();

                // Set the shopping cart control model on the view model
                recommendationOnPickupViewModel.ShoppingCartControlModel = recommendationOnPickupShoppingCartControlModel;
            }
            else
            {
                LogHelper.Instance.Log("RecommendationOnPickupViewController.ConfigureShoppingCartControl recommendationOnPickupViewModel is null.", LogEntryType.Error);
            }
        }

        private static void ShoppingCartControl_OnCancelDisplayProductModel(IBrowseItemModel browseItemModel, object parameter)
        {
            BaseViewController.ProcessWPFHit();

            if (browseItemModel != null)
            {
                IRentalShoppingCartTitleItem rentalShoppingCartItem = browseItemModel.Data as IRentalShoppingCartTitleItem;
                // Get the title product for the shopping cart item then remove the item
                if (RentalShoppingCart != null && rentalShoppingCartItem != null)
                {
                    // The cart item is matched by product id so the current cart instance is
                    // removed rather than the copy held by the tile.
                    var titleItemToRemove = RentalShoppingCart.TitleItems.FirstOrDefault(x => x.ProductId == rentalShoppingCartItem.ProductId);
                    if (titleItemToRemove != null)
                    {
                        AnalyticsService?.AddButtonPressEvent("RecommendationOnPickupShoppingCartRemoveItem");
                        // The cancel button is hidden for reserved titles, so only walk-up titles
                        // reach this removal.
                        RentalShoppingCart.RemoveItem(titleItemToRemove, true);
                    }
                }
            }
        }

        /// <summary>
        /// Method to create the browse items from the shopping cart items
        /// </summary>
        /// <returns></returns>
        private static List<IBrowseItemModel> CreateBrowseItemsFromCartItems()
        {
            //Create the list of browse items
            List<IBrowseItemModel> recommendationOnPickupShoppingCartBrowseItems = new List<IBrowseItemModel>();

            var cart = BaseViewController.RentalShoppingCartService?.CurrentRentalShoppingCart;
            var dataService = ServiceLocator.Instance.GetService<IDataService>();

            if (cart != null && dataService != null)
            {
                //For each cart item, create a browse item to represent it in the UI
                foreach (IRentalShoppingCartTitleItem eachCartItem in cart.TitleItems)
                {
                    IKioskProduct product = null;
                    // Cart items with no matching product are logged and left out of the cart
                    // display, so the tile count can be lower than the item count.
                    dataService.GetProduct(eachCartItem.ProductId, true, out product);

                    if (product != null)
                    {
                        DisplayProductWithTextFooterModel displayProductModel = new DisplayProductWithTextFooterModel
                        {
                            Name = product.ProductName,
                            Data = eachCartItem,
                            Image = OrchestrationService.GetProductBitmapImage(product)
                        };

                        //Configure the display product to show as an item in the cart
                        displayProductModel.ConfigureForRecommendationOnPickupCart();

                        // Determine whether cancel buttons for the display product should be visible - don't show for reservations
                        displayProductModel.RecommendationOnPickupCartCancelButtonVisibility = (eachCartItem.SourceType == ItemSourceType.RADS) ? Visibility.Collapsed : Visibility.Visible;

                        // Set the font style on the item
                            displayProductModel.FooterTextStyle =  WPFFunctions.GetStyle(GetViewUserControl(), "font_white_montserrat_medium_16");
                        
                            // Set the footer text
                            if (eachCartItem.SourceType == ItemSourceType.RADS)
                        {
                            displayProductModel.FooterText = UI.Properties.Resources.reserved_title;
                        }
                        else
                        {
                            displayProductModel.FooterText = string.Format("{0:c2} / {1}", eachCartItem.Price, UI.Properties.Resources.night);
                        }

                        // Configure the banner based on the selections, must pass in a TitleProduct
                        ITitleProduct titleProduct = product as ITitleProduct;
                        BannerType bannerType = BannerType.None;

                        //Determine the banner to show based on the criteria
                        bannerType = BrowseFunctions.GetProductBannerType(titleProduct, false);

                        bool isPackage = false;

                        BrowseFunctions.ConfigureBanner(displayProductModel, titleProduct, isPackage, bannerType, GetViewUserControl());

                        //Add the browse item to the shopping cart browse items
                        recommendationOnPickupShoppingCartBrowseItems.Add(displayProductModel);
                    }
                    else
                    {
                        LogHelper.Instance.Log(string.Format("RecommendationOnPickupViewController.CreateBrowseItemsFromCartItems productId: {0} was not found", eachCartItem.ProductId), LogEntryType.Error);
                    }
                }
            }
            else
            {
                LogHelper.Instance.Log("RecommendationOnPickupViewController.CreateBrowseItemsFromCartItems - IDataService or RentalShoppingCart not found", LogEntryType.Error);
            }

            return recommendationOnPickupShoppingCartBrowseItems;
        }

        /// <summary>
        /// Method to configure any text and visibility on the view
        /// </summary>
        /// <param name="recommendationOnPickupViewModel"></param>
        private static void ConfigureTextAndVisibility(RecommendationOnPickupViewModel recommendationOnPickupViewModel)
        {
            if (recommendationOnPickupViewModel != null)
            {
                OrchestrationService.SetCurrentUICulture();

                Store store = ServiceLocator.Instance.GetService<IDataService>()?.GetStore();
                var state = store?.State;

                recommendationOnPickupViewModel.AddMoreText = UI.Properties.Resources.add_more;
                recommendationOnPickupViewModel.TermsAndPrivacyButtonText = UI.Properties.Resources.terms_link_text;
                recommendationOnPickupViewModel.ChargedOnceText = UI.Properties.Resources.charged_once;
                recommendationOnPickupViewModel.AgreeToTermsText = UI.Properties.Resources.by_pressing_pay;
                // Pay is shown only when walk-up titles were added, and Pickup only when none
                // were, so exactly one of them is visible.
                int additionalRentalTitleCount = RentalShoppingCart?.TitleItems.Count(x => x.SourceType != ItemSourceType.RADS) ?? 0;

                recommendationOnPickupViewModel.PayButtonText = UI.Properties.Resources.pay_button;
                recommendationOnPickupViewModel.PayButtonVisibility = (additionalRentalTitleCount > 0) ? Visibility.Visible : Visibility.Collapsed;

                recommendationOnPickupViewModel.PickupButtonText = Resources.pickup;
                recommendationOnPickupViewModel.PickupButtonVisibility = (additionalRentalTitleCount == 0) ? Visibility.Visible : Visibility.Collapsed; ;

                // Count the number of Blu-Rays, DVDs, and Games in the shopping cart, Total Disc count is mdvDiscs + 1
                var movieDiscCount = RentalShoppingCart?.TitleItems.Count(x => x.TitleFamily == TitleFamily.Movies && x.SourceType == ItemSourceType.RADS) ?? 0;
                var gameDiscCount = RentalShoppingCart?.TitleItems.Count(x => x.TitleFamily == TitleFamily.Games && x.SourceType == ItemSourceType.RADS) ?? 0;
                var reservationDiscCount = RentalShoppingCart?.TitleItems.Count(x => x.SourceType == ItemSourceType.RADS) ?? 0;

                // Configure the title text
                String pickupDiscsWithCount = Resources.pickup_discs;
                // The singular or all-same-family text is used when it fits; mixed movies and
                // games fall back to the general pickup text.
                if (reservationDiscCount == 1)
                {
                    if (movieDiscCount == 1)
                    {
                        pickupDiscsWithCount = UI.Properties.Resources.pickup_movie;
                    }
                    else if (gameDiscCount == 1)
                    {
                        pickupDiscsWithCount = UI.Properties.Resources.pickup_game;
                    }
                }
                else
                {
                    if (movieDiscCount == reservationDiscCount)
                    {
                        pickupDiscsWithCount = UI.Properties.Resources.pickup_movies;
                    }
                    else if (gameDiscCount == reservationDiscCount)
                    {
                        pickupDiscsWithCount = UI.Properties.Resources.pickup_games;
                    }
                }
                // The chosen resource receives the reserved disc count as its first format
                // argument.
                recommendationOnPickupViewModel.TitleText = string.Format(pickupDiscsWithCount, reservationDiscCount);

                // Service fee message
                bool serviceFeeVisible = (RentalShoppingCart?.ServiceFee?.ActualAmount > 0 );
                // The percentage is DefaultAmount × 100 with no decimals, so 0.05 shows as 5; the
                // message is shown only when the actual fee is above zero.
                recommendationOnPickupViewModel.ServiceFeeMessage = serviceFeeVisible ? string.Format(UI.Properties.Resources.service_fee_text, string.Format("{0:f0}", (RentalShoppingCart?.ServiceFee.DefaultAmount ?? 0) * 100)) : null;

                // Configure the pricing control
                recommendationOnPickupViewModel.PricingModel.PricingLineMargin = new Thickness(0d, 2d, 0d, 2d);

                recommendationOnPickupViewModel.PricingModel.ReservedDiscsLabelText = UI.Properties.Resources.totals_reserved_discs;
                recommendationOnPickupViewModel.PricingModel.AddedDiscsLabelText = UI.Properties.Resources.totals_added_discs;
                recommendationOnPickupViewModel.PricingModel.ServiceFeeLabelText = UI.Properties.Resources.service_fee_label;
                recommendationOnPickupViewModel.PricingModel.TaxLabelText = UI.Properties.Resources.tax_label;
                recommendationOnPickupViewModel.PricingModel.TotalLabelText = UI.Properties.Resources.total_label;

                recommendationOnPickupViewModel.PricingModel.DiscountLabelText = UI.Properties.Resources.totals_promo_code;

                recommendationOnPickupViewModel.PricingModel.SubtotalLineVisibility = Visibility.Collapsed;
                recommendationOnPickupViewModel.PricingModel.ServiceFeeLineVisibility = serviceFeeVisible ? Visibility.Visible : Visibility.Collapsed;
                // A zero discount formats a null, which produces an empty string, so no minus sign
                // is added and the discount text stays empty.
                var discountText = string.Format("{0:C}", (RentalShoppingCart?.Totals?.DiscountAmountUsed ?? 0) != 0 ? RentalShoppingCart?.Totals?.DiscountAmountUsed : null);
                if (!string.IsNullOrEmpty(discountText))
                {
                    discountText = $"-{discountText}";
                }
                recommendationOnPickupViewModel.PricingModel.DiscountValueText = discountText;
                recommendationOnPickupViewModel.PricingModel.DiscountLineVisibility = RentalShoppingCart?.Totals?.DiscountAmountUsed > 0 ? Visibility.Visible : Visibility.Collapsed;

                // This value is the sum of the reserved title prices in the cart
                decimal reservedValue = RentalShoppingCart.TitleItems.Where(x => x.SourceType == ItemSourceType.RADS).Sum(x => x.Price);
                recommendationOnPickupViewModel.PricingModel.ReservedDiscsValueText = string.Format("{0:C}", reservedValue);

                decimal recommendedItemsValue = RentalShoppingCart.TitleItems.Where(x => x.SourceType != ItemSourceType.RADS).Sum(x => x.Price);
                recommendationOnPickupViewModel.PricingModel.AddedDiscsValueText = string.Format("{0:C}", recommendedItemsValue);
                recommendationOnPickupViewModel.PricingModel.ServiceFeeValueText = string.Format("{0:C}", RentalShoppingCart?.ServiceFee?.ActualAmount ?? 0);
                // The tax line is hidden for stores whose state is SC or MD.
                recommendationOnPickupViewModel.PricingModel.TaxLineVisibility = (state == "SC" || state == "MD") ? Visibility.Collapsed : Visibility.Visible;
                recommendationOnPickupViewModel.PricingModel.TaxValueText = string.Format("{0:C}", RentalShoppingCart?.Totals?.TaxAmount);

                // The total uses a plain two-decimal number without a currency sign, unlike the
                // other values which use {0:C}.
                recommendationOnPickupViewModel.PricingModel.TotalValueText = string.Format("{0:f2}", RentalShoppingCart?.Totals?.GrandTotal);
            }
        }
    }
}
