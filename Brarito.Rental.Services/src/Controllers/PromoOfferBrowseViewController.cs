/*
 * Drives a promotional-offer browse screen on which the customer picks one discounted title,
 * keeping all of its state in static fields so that state survives leaving and returning to the
 * view. ConfigureView starts an idle timer. For a new view model it snapshots the shopping cart,
 * builds the product grid and mini cart, and wires the skip and continue commands; for an existing
 * view model it only re-attaches event handlers. Picking a product first removes any earlier pick
 * from the cart and then adds the new one, and the cart change handler finds the added title by
 * comparing the cart against the snapshot and records it as the selection. Each cart change event
 * rebuilds both the grid and the mini cart from scratch. Continue hands the selection to the
 * caller's continue action, skip and idle timeout go through confirmation or timeout popups, and
 * LeaveView stops the timer and detaches the handlers.
 */
using Brarito.Rental.Model.Browse;
using Brarito.Rental.Model.Configuration;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Pricing;
using Brarito.Rental.Model.Session;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Services.KioskProduct;
using Brarito.Rental.Services.Session;
using Brarito.Rental.UI;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Views;
using Brarito.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Resources = Brarito.Rental.UI.Properties.Resources;
using Brarito.Rental.Services.Configuration;

namespace Brarito.Rental.Services.Controllers
{
    ///<summary>
    ///The PromotionalOffer browse view controller.
    ///</summary>
    public class PromoOfferBrowseViewController : BaseViewController
    {
        #region Private Member Variables

        /// <summary>
        /// Caller callbacks and selection state are static, so they outlive a single showing of the
        /// view and are shared by every call into this controller; the return path of ConfigureView
        /// reuses whatever the last fresh configuration stored here.
        /// </summary>
        private static Action<ITitleProduct> _continueAction;
        private static Action _cancelAction;
        private static Action _timeoutAction;
        /// <summary>
        /// The single title currently picked for the offer. It is set by the cart change handler
        /// when a new title appears in the cart and cleared only by the mini cart remove handler,
        /// so it can still be restored after a pick in the rental popup is abandoned.
        /// </summary>
        private static ITitleProduct _selectedTitle;
        private static List<ITitleProduct> _availableProducts;
        /// <summary>
        /// Shallow copy of the cart taken when the view is configured fresh; any cart title whose
        /// product id is not in this snapshot is treated as the offer pick made on this screen.
        /// </summary>
        private static IRentalShoppingCart _originalCartItems;
        private static string _pageNumberTemplate;
        /// <summary>
        /// Page count used in the page number text, derived at ten items per page in
        /// ConfigureAvailableTitlesBrowse.
        /// </summary>
        private static int _numBrowsePages;
        /// <summary>
        /// Maps a regular price to the promotional price; used to build the promo price text and
        /// passed through to the rental popup.
        /// </summary>
        private static Func<decimal, decimal> _promoPriceCalc;
        /// <summary>
        /// _allowMnp gates the multi-night-price add path; _isPurchase selects purchase over retail
        /// browse mode and the tile control that shows a price.
        /// </summary>
        private static bool _allowMnp; 
        private static bool _isPurchase;
        #endregion


        #region Interface

        /// <summary>
        ///     Configure the PromotionalOfferBrowseView.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        public static void ConfigureView(PromoOfferBrowseInfo parameters)
        {
            // Stop the idle timer until the user finishes making a selection
            StopIdleTimer();
            // The timer's expiry callbacks read _timeoutAction and _cancelAction when they run
            // rather than now, so the actions assigned further down are in place by the time the
            // timer fires.
            CreateAndStartTimer();

            // When the view control cannot be found nothing is configured and the page number is
            // not written back to session state.
            var viewController = GetViewUserControl();
            if (viewController != null)
            {
                var viewModel = GetViewModelFromView();
                // A null view model means the view is being shown fresh. A non-null one means the
                // view is being returned to, so the existing bindings and commands are kept
                // instead of being rebuilt, and the event handlers are attached again.
                if (viewModel == null)
                {
                    viewModel = new PromoOfferBrowseViewModel();

                    // New view model, configure the view.
                    viewModel.PageNumber = Math.Max(PromoOfferState.BrowsePageNumber, 1);
                    viewModel.HeaderText = parameters.OfferTitleText;
                    viewModel.MiniCartText = "";
                    // These fields must be set before the three Configure calls below, which read
                    // the product list, selection, MNP flag, purchase flag and price function from
                    // them.
                    _availableProducts = parameters.applicableProducts;
                    _selectedTitle = PromoOfferState.SelectedProduct;
                    _allowMnp = parameters.AllowMnp;
                    _isPurchase = parameters.IsPurchase;
                    _promoPriceCalc = parameters.DiscountedPriceCalc;

                    // Snapshot the cart before anything is added on this screen, so the change
                    // handler can tell which title the customer picked here.
                    ConfigureShoppingCartChangeHandler();
                    ConfigureAvailableTitlesBrowse(viewModel);
                    ConfigureMiniCartControl(viewModel);

                    viewModel.CancelButtonText = Resources.skip_offer_button_text;
                    // The cancel command passes the caller's cancel action straight to the abandon
                    // confirmation flow instead of reading _cancelAction.
                    viewModel.CancelButtonCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(),
                        () =>
                        {
                            CancelCommand_Execute(parameters.CancelAction);
                        });
                    viewModel.ContinueButtonText = Resources.continue_button_mixed_case;
                    // Continue is enabled only while a title is selected; WPF re-evaluates
                    // CanExecute on requery, which is why ConfigureView ends by invalidating
                    // requery suggestions.
                    viewModel.ContinueButtonCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(),
                        () =>
                        {
                            ExecuteContinue();
                        }, () =>
                        {
                            return ContinueCanExecute();
                        });

                    _cancelAction = parameters.CancelAction;
                    _continueAction = parameters.ContinueAction;
                    _timeoutAction = parameters.TimeoutAction;

                    // Speech setup does nothing unless the text to speech service is present and
                    // enabled.
                    ConfigureTTS(viewModel);

                    // Once assigned, later calls to ConfigureView find this view model and take
                    // the return path below.
                    viewController.DataContext = viewModel;
                }
                else
                {
                    // Return path: each handler is removed and then added, so it ends up attached
                    // exactly once whether or not LeaveView detached it earlier; removing a
                    // handler that is not attached has no effect on a C# event.
                    var cartService = ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
                    cartService.CurrentRentalShoppingCart.OnChange -= CurrentRentalShoppingCart_OnChange;
                    cartService.CurrentRentalShoppingCart.OnChange += CurrentRentalShoppingCart_OnChange;

                    var browseModel = viewModel.BrowseProductControlModel;
                    if (browseModel != null)
                    {
                        browseModel.OnAddBrowseItemModel -= BrowseProductControl_OnAddBrowseItemModel;
                        browseModel.OnAddBrowseItemModel += BrowseProductControl_OnAddBrowseItemModel;
                        // Selecting an item is routed to the same handler as adding one, so
                        // selecting a tile has the same effect as adding it.
                        browseModel.OnBrowseItemModelSelected -= BrowseProductControl_OnAddBrowseItemModel;
                        browseModel.OnBrowseItemModelSelected += BrowseProductControl_OnAddBrowseItemModel;
                        browseModel.OnPageChanged -= BrowseProductControl_OnPageChanged;
                        browseModel.OnPageChanged += BrowseProductControl_OnPageChanged;
                    }
                }

                // Writes back the page number, which on the fresh path has been clamped to at
                // least 1.
                PromoOfferState.BrowsePageNumber = viewModel.PageNumber;
                // Forces WPF to re-query CanExecute so the continue button reflects the current
                // selection right away.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Snapshots the cart and subscribes to its changes; called only on the fresh path, since
        /// the return path re-subscribes on its own.
        /// </summary>
        private static void ConfigureShoppingCartChangeHandler()
        {
            // Remember the current shopping cart state
            var cartService = ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
            _originalCartItems = cartService.CurrentRentalShoppingCart.ShallowClone();

            cartService.CurrentRentalShoppingCart.OnChange += CurrentRentalShoppingCart_OnChange;
        }

        /// <summary>
        /// Runs on every cart change. The first cart title whose product id is absent from the
        /// snapshot becomes the selection, stored both in the static field and in session state. If
        /// nothing new is found, for example after a removal, the existing selection is kept, but
        /// the display is still rebuilt.
        /// </summary>
        private static void CurrentRentalShoppingCart_OnChange(IRentalShoppingCart rentalShoppingCart)
        {
            // Only interested in adds.  Deletes will be handled by the mini cart remove
            // controls.  We do not allow updates on the rental shopping cart.

            var addedTitleItem = ServiceLocator.Instance.GetService<IRentalShoppingCartService>().CurrentRentalShoppingCart.TitleItems
                .Where(i => !_originalCartItems.TitleItems.Any(o => o.ProductId == i.ProductId))
                .FirstOrDefault()?.TitleProduct;
            if (addedTitleItem != null)
            {
                _selectedTitle = addedTitleItem;
                PromoOfferState.SelectedProduct = addedTitleItem;
            }

            UpdateBrowseDisplay();
        }

        /// <summary>
        /// Rebuilds the mini cart and the product grid with new control models so they reflect the
        /// current selection and cart contents.
        /// </summary>
        private static void UpdateBrowseDisplay()
        {
            var viewModel = GetViewModelFromView();
            ConfigureMiniCartControl(viewModel);
            ConfigureAvailableTitlesBrowse(viewModel);
        }

        ///<summary>
        ///Cleans up when leaving the browse view.
        ///</summary>
        internal static void LeaveView()
        {
            // Stop and remove the timer
            StopAndRemoveTimer();

            //Unregister from current shopping cart change event
            var cartService = ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
            // Without this the static handler stays attached to the cart and keeps changing this
            // view's state on later cart changes.
            cartService.CurrentRentalShoppingCart.OnChange -= CurrentRentalShoppingCart_OnChange;

            // Get the view model.  Unregister from its events.
            var viewModel = GetViewModelFromView();
            // Detaches the three grid handlers that ConfigureAvailableTitlesBrowse and the return
            // path attach.
            if (viewModel != null && viewModel.BrowseProductControlModel != null)
            {
                viewModel.BrowseProductControlModel.OnAddBrowseItemModel -= BrowseProductControl_OnAddBrowseItemModel;
                viewModel.BrowseProductControlModel.OnBrowseItemModelSelected -= BrowseProductControl_OnAddBrowseItemModel;
                viewModel.BrowseProductControlModel.OnPageChanged -= BrowseProductControl_OnPageChanged;
            }
        }

        #endregion

        #region Configuration

        ///<summary>
        ///Configures available titles browse.
        ///</summary>
        ///<param name="viewModel">The view model.</param>
        private static void ConfigureAvailableTitlesBrowse(PromoOfferBrowseViewModel viewModel)
        {
            // Create the browse control model.
            var browseControlModel = new BrowseControlModel();

            // Set miscellaneous control properties.
            browseControlModel.RowCount = 2;
            // With Show10Titles the grid is 2 x 5 with tighter item margins; otherwise it is 2 x
            // 6.
            browseControlModel.ColumnCount = Configuration.Configuration.Instance.KioskSession.Browse.Show10Titles ? 5 : 6;
            browseControlModel.BrowseItemMargin = (Configuration.Configuration.Instance.KioskSession.Browse.Show10Titles)
                ? new Thickness(0, 32, 0, 10)
                : new Thickness(0, 48, 0, 15);
            browseControlModel.ShowBorderItems = true;
            browseControlModel.BorderShadowVisibility = Visibility.Collapsed;
            browseControlModel.PageNumberVisibility = Visibility.Collapsed;
            browseControlModel.ShowNoResultsMessage = false;

            // Browse mode goes into shared session state before the items are built, because
            // CreateBrowseItemsFromTitleProducts reads it to choose the priced tile model.
            BrowseState.BrowseMode = _isPurchase ? BrowseViewFilter.Purchase : BrowseViewFilter.Retail;
            // Set up the browse item models.
            var browseItemModels = CreateBrowseItemsFromTitleProducts(_availableProducts, false, false);
            browseControlModel.BrowseItems = browseItemModels;

            // Counts the displayable browse items built above, so products filtered out there do
            // not add to the page count.
            var numberOfItemsInCart = browseItemModels.Count;

            // Shares the item list through session browse state.
            Session.Session.Instance.BrowseState.BrowseItemModels = browseControlModel.BrowseItems;

            // Configure the viewModel browse page controls.
            _pageNumberTemplate = Resources.promo_browse_page_number_template;
            // Ceiling division by ten items per page: 23 items give 2 + 1 = 3 pages, 20 give 2 + 0
            // = 2, and no items give 0 pages.
            _numBrowsePages = numberOfItemsInCart / 10 + (numberOfItemsInCart % 10 > 0 ? 1 : 0);

            // Restores the page saved in session state, clamped to at least 1, so a rebuild keeps
            // the customer on the same page.
            viewModel.PageNumber = Math.Max(1, PromoOfferState.BrowsePageNumber);
            PromoOfferState.BrowsePageNumber = viewModel.PageNumber;
            viewModel.PageNumberText = string.Format(_pageNumberTemplate, viewModel.PageNumber, _numBrowsePages);
            browseControlModel.SetPageNumber(viewModel.PageNumber, PageChangeSource.PageNumber);

            // Create the controls to display the browse item models.
            for (var index = 0; index < browseControlModel.RowCount * browseControlModel.ColumnCount * 3; index++)
            {
                // Three pages' worth of tile controls are created, for example 2 x 5 x 3 = 30 with
                // Show10Titles or 2 x 6 x 3 = 36 otherwise; purchase mode uses the tile that shows
                // a price.
                if (_isPurchase)
                {
                    browseControlModel.BrowseControls.Add(new DisplayProductWithPriceBrowseUserControl
                    {
                        Name = $"product_{index + 1}",
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center
                    });
                }
                else
                {
                    browseControlModel.BrowseControls.Add(
                        new DisplayProductBrowseUserControl
                        {
                            Name = $"product_{index + 1}",
                            HorizontalAlignment = HorizontalAlignment.Center,
                            VerticalAlignment = VerticalAlignment.Center
                        });
                }

            }
            // Reports which items are on screen, which feeds the shown products and speech items
            // kept in session state.
            browseControlModel.OnNotifyBrowseItemsShown += BrowseProductControl_OnNotifyBrowseItemsShown;

            // Subscribe to browse events.
            browseControlModel.OnAddBrowseItemModel += BrowseProductControl_OnAddBrowseItemModel;
            browseControlModel.OnBrowseItemModelSelected += BrowseProductControl_OnAddBrowseItemModel;
            browseControlModel.OnPageChanged += BrowseProductControl_OnPageChanged;

            // A new control model is created on every rebuild, so the subscriptions above belong
            // to this new instance, which replaces the one held by the view model.
            viewModel.BrowseProductControlModel = browseControlModel;
        }


        /// <summary>
        /// Keeps the session page number, the page text and, in ADA mode, the ADA mini cart's page
        /// in step with the grid. The text uses the page clamped to 1; for example page 2 of 3
        /// formats the template with 2 and 3.
        /// </summary>
        private static void BrowseProductControl_OnPageChanged(int prevPageNumber, int newPageNumber, PageChangeSource pageChangeSource)
        {
            ProcessWPFHit();

            PromoOfferState.BrowsePageNumber = newPageNumber;

            var viewModel = GetViewModelFromView();
            viewModel.PageNumberText = string.Format(_pageNumberTemplate, Math.Max(1, newPageNumber), _numBrowsePages);
            viewModel.PageNumber = newPageNumber;

            if (IsADAMode)
            {
                viewModel.AdaMiniCartControlModel.SetPageNumber(newPageNumber, PageChangeSource.PageNumber);
            }
        }

        #endregion

        #region View Event Handlers

        ///<summary>
        ///Product browse control on add browse item model.
        ///</summary>
        ///<param name="browseItemModel">The browse item model.</param>
        ///<param name="parameter">The parameters.</param>
        private static void BrowseProductControl_OnAddBrowseItemModel(IBrowseItemModel browseItemModel, object parameter)
        {
            ProcessWPFHit();

            // Data holds the title product that CreateBrowseItemsFromTitleProducts stored when it
            // built the item.
            var titleProduct = browseItemModel.Data as ITitleProduct;

            var viewModel = GetViewModelFromView();
            // Nothing happens once the view model can no longer be found.
            if (viewModel == null) return;

            // Only one offer title may be in the cart, so the previous pick is removed first.
            // _selectedTitle itself stays set, so CancelBrowseSelection can put it back if the
            // rental popup is dismissed; the cart change handler replaces it once the new title is
            // added.
            if (_selectedTitle != null)
            {
                var shoppingCartService = ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
                PromoOfferState.SelectedProduct = null;
                shoppingCartService.RemoveItemFromRentalShoppingCartByProductId(
                    shoppingCartService.CurrentRentalShoppingCart.ShoppingSessionId, _selectedTitle.ProductId);
            }

            // InnerPackSim and trailer titles are added directly. A KioskTitle opens the rental
            // popup when buying or when its rollup does not have exactly one product, and is added
            // directly otherwise. Other types add nothing, though the earlier pick has already
            // been removed above.
            switch (titleProduct.KioskProductType)
            {
                case KioskProductType.InnerPackSim:
                    {
                        AddProductCheckMnpView(titleProduct);
                        break;
                    }

                case KioskProductType.KioskTrailerTitle:
                    {
                        AddProductCheckMnpView(titleProduct);
                        break;
                    }

                case KioskProductType.KioskTitle:
                    {
                        //If we're renting the KioskTitle has multiple rollup products, 
                        //render the RentalPopup view to allow selection of 1 night vs. multi-night.
                        var titleRollupProduct = titleProduct as TitleRollupProduct;

                        if (BrowseFunctions.IsPurchase || titleRollupProduct.KioskProducts.Count != 1)
                        {
                            // The popup receives the MNP flag and the promo price function; its
                            // cancel callback restores the earlier pick.
                            BrowseFunctions.ShowRentalPopupView(titleRollupProduct, _isPurchase,
                                () =>
                                {
                                    CancelBrowseSelection();
                                }, _allowMnp, _promoPriceCalc);
                        }
                        else
                        {
                            AddProductCheckMnpView(titleProduct);
                        }
                        break;
                    }
            }  
        }

        ///<summary>
        ///Adds Product to cart.
        ///</summary>
        ///<param name="titleProduct">The title product.</param>
        private static void AddProductCheckMnpView(ITitleProduct titleProduct)
        {
            // The multi-night path is taken only when MNP is allowed, the title has a multi-night
            // price and the session is not a purchase; the string passed is this view's tag.
            if (_allowMnp && titleProduct.HasMultiNightPrice && !BrowseFunctions.IsPurchase)
            {
                BrowseFunctions.AddMultiNightPricedProductToCart(titleProduct, "promo_offer_browse_view");
            }
            else
            {
                BrowseFunctions.AddProductToCart(titleProduct, _isPurchase);
            }
        }


        ///<summary>
        ///Cancels Browse Selection.
        ///</summary>
        private static void CancelBrowseSelection()
        {
            // Add back the original selected title if it isn't already there
            if (_selectedTitle != null)
            {
                // Puts the previous pick back only if it is missing from the cart, which it is
                // after the add handler removed it. The re-created line is an offer item with
                // quantity one, locked status, and the loyalty offer code, query id and
                // personalization tags derived from the title.
                var rentalShoppingCartService = ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
                var rentalShoppingCart = rentalShoppingCartService.CurrentRentalShoppingCart;

                if (!rentalShoppingCart.HasTitleItem(_selectedTitle.ProductId))
                {
                    var titleItem = rentalShoppingCartService.CreateRentalShoppingCartItemFromTitleProduct(_selectedTitle);
                    titleItem.SourceType = ItemSourceType.Offer;
                    titleItem.Action = RentalShoppingCartItemAction.Add;
                    titleItem.Quantity = 1;
                    titleItem.Status = LineItemStatus.Locked;

                    // create marketing/personalization data
                    titleItem.OfferCode = PersonalizationFunctions.GetLoyaltyOfferCode(_selectedTitle);
                    titleItem.TivoQueryId = PersonalizationFunctions.GetTivoQueryId(_selectedTitle);
                    titleItem.PersonalizationTitleTags = PersonalizationFunctions.GetPersonalizationTitleTags(_selectedTitle);

                    rentalShoppingCart.AddItem(titleItem);
                    // Rebuilds the grid and mini cart so they show the restored pick.
                    UpdateBrowseDisplay();
                }
            }
        }

        ///<summary>
        ///Gets view model from view.
        ///</summary>
        ///<returns></returns>
        private static PromoOfferBrowseViewModel GetViewModelFromView()
        {
            // Reads DataContext through the control's dispatcher so callers on any thread can use
            // it; returns null when there is no view control or its DataContext is not this view
            // model type.
            var viewController = GetViewUserControl();
            if (viewController != null)
            {
                var result = viewController.Dispatcher.Invoke(() =>
                {
                    return viewController?.DataContext as PromoOfferBrowseViewModel;
                });
                return result;
            }

            return null;
        }
        #endregion

        #region Commands

        ///<summary>
        ///Executes continue.
        ///</summary>
        private static void ExecuteContinue()
        {
            ProcessWPFHit();
           
            // Without a selection nothing happens; with one, the view is popped before the
            // continue action receives the title.
            if (_selectedTitle != null)
            {
                OrchestrationService.ViewGoBackSafe("PromoOfferBrowse_item_selected");
                _continueAction(_selectedTitle);
            }
        }

        ///<summary>
        ///Determines whether continue can execute.
        ///</summary>
        ///<returns></returns>
        private static bool ContinueCanExecute()
        {
            // Mirrors the guard in ExecuteContinue so the button is disabled exactly when
            // continuing would do nothing.
            return _selectedTitle != null;
        }

        ///<summary>
        ///Cancel command execute.
        ///</summary>
        ///<param name="cancelAction">The cancel action.</param>
        private static void CancelCommand_Execute(Action cancelAction)
        {
            // Skip pops this view and shows the abandon confirmation, handing it the caller's
            // cancel action as its continue action with the item flagged as in the cart.
            OrchestrationService.ViewGoBackSafe("PromoOfferBrowse_cancel");
            OrchestrationService.ViewShow("OfferAbandonConfirmView", new OfferAbandonConfirmInfo
            {
                IsInCart = true,
                ContinueAction = cancelAction
            });
        }

        #endregion

        #region Browse Item Creation

        ///<summary>
        ///Creates the browse item models for the given title products.
        ///</summary>
        ///<param name="products">The title products.</param>
        ///<param name="isForMiniCart">Whether the items are shown in the mini cart.</param>
        ///<param name="isAdaMiniCart">Whether the items are shown in the ADA mini cart.</param>
        ///<returns>The browse item models.</returns>
        private static List<IBrowseItemModel> CreateBrowseItemsFromTitleProducts(List<ITitleProduct> products, bool isForMiniCart = false, bool isAdaMiniCart = false)
        {
            var browseItemModels = new List<IBrowseItemModel>();

            // Returns an empty list when the data service is unavailable.
            var dataService = ServiceLocator.Instance.GetService<IDataService>();
            if (dataService != null)
            {
                foreach (var titleProduct in products)
                {
                    // Null entries are skipped, which also leaves a mini cart built from a null
                    // selection empty.
                    if (titleProduct == null) continue;

                    // Only KioskTitle rollups and InnerPackSim products can be shown; any other
                    // type, and a KioskTitle that is not a rollup, leaves both references null and
                    // is skipped.
                    var titleRollupProduct = titleProduct.KioskProductType == KioskProductType.KioskTitle
                        ? titleProduct as ITitleRollupProduct
                        : null;
                    var singleTitleProduct = titleProduct.KioskProductType == KioskProductType.InnerPackSim
                        ? titleProduct
                        : null;

                    // A product is shown only when it is rentable, in stock and not an empty case.
                    var isDisplayable =
                        (titleRollupProduct != null && titleRollupProduct.IsRentableAndInStock && !titleRollupProduct.IsEmptyCase) ||
                        (singleTitleProduct != null && singleTitleProduct.IsRentableAndInStock && !singleTitleProduct.IsEmptyCase);
                    if (!isDisplayable) continue;

                    // The constants are rebuilt for each product and are also passed to the
                    // selection check.
                    var displayProductModelConstants = GetDisplayProductModelConstants();
                    // A title counts as selected when it is already in the cart; see
                    // IsProductSelected for how rollups are judged.
                    var isSelected = IsProductSelected(titleProduct, displayProductModelConstants);

                    DisplayProductModel displayProductModel;
                    // The priced tile is used only in the main grid, in purchase mode, and for
                    // retail or game families; the regular price is struck through beside the
                    // promo price computed with _promoPriceCalc. The price type label is blank
                    // when there is no regular price text.
                    if (!isForMiniCart && BrowseState.BrowseMode == BrowseViewFilter.Purchase &&
                        (BrowseState.TitleFamily == TitleFamily.Retail || BrowseState.TitleFamily == TitleFamily.Game))
                    {
                        // Purchase browse shows the regular price struck through next to the promo price.
                        var regularPriceText = BrowseFunctions.GetPurchasePriceText(titleProduct, null);
                        var promoPriceText = BrowseFunctions.GetPurchasePriceText(titleProduct, _promoPriceCalc);
                        displayProductModel = new DisplayProductWithPriceModel
                        {
                            Name = titleProduct.ProductName,
                            Data = titleProduct,
                            Image = OrchestrationService.GetProductBitmapImage(titleProduct),
                            LockAspectRatio = true,
                            Header = titleProduct.ProductName,
                            DisplayProductModelConstants = displayProductModelConstants,
                            StrikethroughPriceText = regularPriceText,
                            PriceText = promoPriceText,
                            PriceTypeText = string.IsNullOrEmpty(regularPriceText)
                                ? ""
                                : Resources.browse_view_rent_and_buy_purchase_text + ":"
                        };
                    }
                    else
                    {
                        displayProductModel = new DisplayProductModel
                        {
                            Name = titleProduct.ProductName,
                            Data = titleProduct,
                            Image = OrchestrationService.GetProductBitmapImage(titleProduct),
                            Header = titleProduct.ProductName,
                            DisplayProductModelConstants = displayProductModelConstants,
                            AddButtonStyle = WPFFunctions.GetStyle(GetViewUserControl(), "classic_rubine_button_style")
                        };
                    }

                    // Three layouts: the ADA mini cart, where adding is allowed when the title is
                    // available and not selected; the regular mini cart, with a remove button; or
                    // the main grid.
                    if (isForMiniCart)
                    {
                        if (isAdaMiniCart)
                        {
                            displayProductModel.ConfigureForADAMiniCart();
                            displayProductModel.CanAdd = titleProduct.IsAvailable && !isSelected;
                        }
                        else
                        {
                            displayProductModel.ConfigureForMiniCart();
                            displayProductModel.MiniCartCancelButtonVisibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        displayProductModel.ConfigureForRecommendedTitlesPopup();
                        displayProductModel.FlagVisibility = Visibility.Visible;
                        // Unavailable or already selected titles are dimmed to 0.4 opacity and
                        // cannot be added.
                        if (!titleProduct.IsAvailable || isSelected)
                        {
                            displayProductModel.ImageOpacity = 0.4;
                            displayProductModel.CornerAddButtonVisibility = Visibility.Collapsed;
                            displayProductModel.AddButtonPlusSignVisibility = Visibility.Collapsed;
                            displayProductModel.CanAdd = false;
                        }
                        else
                        {
                            displayProductModel.ImageOpacity = 1;
                        }

                        // singleTitleProduct is null for KioskTitle rollups, so their banner type
                        // is looked up with null.
                        var bannerType = BrowseFunctions.GetProductBannerType(singleTitleProduct, false);
                        BrowseFunctions.ConfigureBanner(displayProductModel, titleProduct, false, bannerType, GetViewUserControl());
                    }

                    // These settings apply to every layout and replace the plus sign visibility
                    // and button style chosen earlier; ADA mode hides the plus sign and shows the
                    // button text instead.
                    displayProductModel.ADAMiniCartAddButtonVisibility = isAdaMiniCart ? Visibility.Visible : Visibility.Collapsed;
                    displayProductModel.AddButtonPlusSignVisibility = IsADAMode ? Visibility.Hidden : Visibility.Visible;
                    displayProductModel.AddButtonTextVisibility = IsADAMode ? Visibility.Visible : Visibility.Collapsed;
                    displayProductModel.AddButtonStyle = IsADAMode
                        ? WPFFunctions.GetStyle(GetViewUserControl(), "rubine_white_border_button_style")
                        : WPFFunctions.GetStyle(GetViewUserControl(), "classic_rubine_button_style");

                    // Product flags are skipped for selected titles and for ADA mini cart items.
                    if (!isSelected && !isAdaMiniCart)
                    {
                        var productFlag = BrowseFunctions.GetProductFlag(titleProduct);
                        BrowseFunctions.ConfigureProductFlag(displayProductModel, productFlag, false, GetViewUserControl(), titleProduct, displayProductModelConstants);
                    }

                    displayProductModel.ButtonData.Clear();
                    browseItemModels.Add(displayProductModel);
                }
            }

            // Returns a copy of the list built above.
            return browseItemModels.ToList();
        }

        ///<summary>
        ///Gets the display product model constants.
        ///</summary>
        ///<returns>The display product model constants.</returns>
        private static DisplayProductModelConstants GetDisplayProductModelConstants()
        {
            // Labels, styles and services handed to each display model; styles are looked up from
            // the view control, and watch options, dual in-stock display and in-cart browse are
            // all off for this screen.
            return new DisplayProductModelConstants
            {
                StarringLabel = Resources.starring_label,
                GenresLabel = Resources.title_details_genres_text,
                OneNightPriceLabel = Resources.one_night_price_label,
                OneNightReturnTimeLabel = Resources.return_time_label,
                MultiNightPriceLabel = Resources.multi_night_price_label,
                MultiNightReturnTimeLabel = Resources.return_time_label,
                AdImage = null,
                AdHeight = 0,
                MainHeight = 628,
                BuyText = Resources.title_detail_buy,
                TitleDetailFormatButtonTextValues = new TitleRollupUtilities.TitleDetailFormatRentalButtonTextValues(),
                Add = Resources.add,
                ComingSoonLabel = Resources.coming_label,
                OutOfStockLine1Text = Resources.out_of_stock_line1,
                OutOfStockLine2Text = Resources.out_of_stock_line2,
                OutOfStockLine3Text = Resources.out_of_stock_line3,
                OutOfStockLine4Text = Resources.out_of_stock_line4,
                Movies = Resources.Movies,
                Games = Resources.Games,
                Movie = Resources.Movie.ToLower(),
                Game = Resources.game.ToLower(),
                FontMontserrat16Style = WPFFunctions.GetStyle(GetViewUserControl(), "font_montserrat_extrabold_16"),
                FontMontserrat20Style = WPFFunctions.GetStyle(GetViewUserControl(), "font_montserrat_medium_20"),
                PriceFor = Resources.price_for,
                Night = Resources.night,
                PricingService = ServiceLocator.Instance.GetService<IPricingService>(),
                RentalShoppingCartService = RentalShoppingCartService,
                IsInCartBrowse = false,
                EnableBraritoPlus = Configuration.Configuration.Instance.KioskSession.MarketingGeneral.EnableBraritoPlusRedemption,
                KioskClientService = ServiceLocator.Instance.GetService<IKioskClientService>(),
                ShowWatchOptions = false,
                ShowDualInStock = false
            };
        }

        #endregion

        #region Mini Cart Control Configuration


        ///<summary>
        ///Configures mini cart control.
        ///</summary>
        ///<param name="browseViewModel">The browse view model.</param>
        private static void ConfigureMiniCartControl(PromoOfferBrowseViewModel browseViewModel)
        {
            // Returns at once when there is no view model, so callers may pass the result of
            // GetViewModelFromView unchecked.
            if (browseViewModel == null) return;

            OrchestrationService.SetCurrentUICulture();

            // A new model is built on each call; its add handler makes ADA mini cart adds behave
            // like grid adds, and its cancel handler removes the pick.
            var browseControlModel = new BrowseControlModel();
            browseControlModel.OnAddBrowseItemModel += BrowseProductControl_OnAddBrowseItemModel;
            browseControlModel.BackgroundColor = Colors.Transparent;
            browseControlModel.ShowBorderItems = false;
            browseControlModel.PageNumberVisibility = Visibility.Collapsed;
            browseControlModel.BorderShadowVisibility = Visibility.Collapsed;

            if (IsADAMode)
            {
                browseControlModel.Margin = new Thickness(0, 0, 0, 20);
            }
            else
            {
                browseControlModel.Margin = new Thickness(0, 0, 0, 0);
            }
            browseControlModel.BrowseItemMargin = new Thickness(10, 10, 10, 10);

            // ADA mode mirrors the grid's 2 x 5 or 2 x 6 layout with 10 or 12 controls; otherwise
            // a single 1 x 1 slot holds the selected title.
            browseControlModel.RowCount = IsADAMode ? 2 : 1;
            browseControlModel.ColumnCount = IsADAMode ? Configuration.Configuration.Instance.KioskSession.Browse.Show10Titles ? 5 : 6 : 1;
            var numDisplayProducts = IsADAMode ? (Configuration.Configuration.Instance.KioskSession.Browse.Show10Titles ? 10 : 12) : 1;
            for (var index = 0; index < numDisplayProducts; index++)
            {
                browseControlModel.BrowseControls.Add(new DisplayProductWithCommandsUserControl
                {
                    Name = $"minicart_product_{index + 1}",
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                });
            }

            browseControlModel.OnCancelBrowseItemModel += MiniCartControl_OnCancelDisplayProductModel;
            
            // IsADAAccessible decides which list is built: either all available products with ADA
            // add buttons, stored as the ADA mini cart, or just the selected title, stored as the
            // regular mini cart.
            if (ApplicationState.IsADAAccessible)
            {
                browseControlModel.SetPageNumber(browseViewModel.PageNumber, PageChangeSource.PageNumber);
                browseControlModel.BrowseItems = CreateBrowseItemsFromTitleProducts(_availableProducts,true, true);
                browseViewModel.AdaMiniCartControlModel = browseControlModel;
            }
            else
            {
                var products = new List<ITitleProduct>();
                products.Add(_selectedTitle);
                browseControlModel.BrowseItems = CreateBrowseItemsFromTitleProducts(products,true,false);
                browseViewModel.MiniCartControlModel = browseControlModel;
            }
            
            // The text names the format of the pick, such as the DVD or Blu-ray resource, and is
            // empty when nothing is selected.
            if (_selectedTitle != null)
            {
                browseViewModel.MiniCartText = string.Format(Resources.promo_browse_item_added_text, GetFormatText(_selectedTitle));
            }
            else
            {
                browseViewModel.MiniCartText = string.Empty;
            }

            // The regular mini cart shows only outside ADA mode and only with a selection; the ADA
            // cart and its label show only in ADA mode, and the empty-slot placeholders only
            // outside it.
            browseViewModel.MiniCartVisibility = ((IsADAMode) || (_selectedTitle == null))
                    ? Visibility.Collapsed
                    : Visibility.Visible;
            browseViewModel.AdaMiniCartVisibility = IsADAMode ? Visibility.Visible : Visibility.Collapsed;
            browseViewModel.EmptyCartSpacesVisibility = IsADAMode ? Visibility.Collapsed : Visibility.Visible;
            browseViewModel.AddToADACartLabelText = Resources.add_to_cart_ada_label;
            browseViewModel.AddToADACartLabelVisibility = IsADAMode ? Visibility.Visible : Visibility.Collapsed;
        }

        private static string GetFormatText(ITitleProduct product)
        {
            var formatText = string.Empty;
            // The game family takes precedence over title type; any type other than DVD or BluRay
            // gets the generic disc text.
            if (product.TitleFamily == TitleFamily.Game)
            {
                formatText = Resources.game;
            }
            else
            {
                switch (product.TitleType)
                {
                    case TitleType.DVD:
                        formatText = Resources.dvd;
                        break;
                    case TitleType.BluRay:
                        formatText = Resources.blu_ray;
                        break;
                    default:
                        formatText = Resources.disc;
                        break;
                }
            }
            return formatText;
        }


        ///<summary>
        ///Cancel browse item model.
        ///</summary>
        ///<param name="browseItemModel">The display product model.</param>
        ///<param name="parameter">The parameters.</param>
        private static void MiniCartControl_OnCancelDisplayProductModel(IBrowseItemModel browseItemModel, object parameter)
        {
            ProcessWPFHit();

            // Any cancel removes the current pick using _selectedTitle's product id rather than
            // the item passed in, then clears the selection in both places and rebuilds both
            // controls.
            if (browseItemModel != null)
            {
                var shoppingCartService = ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
                shoppingCartService.RemoveItemFromRentalShoppingCartByProductId(
                    shoppingCartService.CurrentRentalShoppingCart.ShoppingSessionId, _selectedTitle.ProductId);

                _selectedTitle = null;
                PromoOfferState.SelectedProduct = null;
                var viewModel = GetViewModelFromView();
                if (viewModel != null)
                {
                    ConfigureMiniCartControl(viewModel);
                    ConfigureAvailableTitlesBrowse(viewModel);
                }
            }
        }
        #endregion

        #region Utility

        ///<summary>
        ///    Browse product control on notify browse items shown.
        ///</summary>
        ///<param name="browseItemModels">The browse product item models.</param>
        ///<param name="parameter">The parameters.</param>
        private static void BrowseProductControl_OnNotifyBrowseItemsShown(List<IBrowseItemModel> browseItemModels, object parameter)
        {
            // Collects the kiosk products on screen and, separately, the non-border items used for
            // speech.
            var shownKioskProducts = new List<IKioskProduct>();
            var ttsbrowseItemModels = new List<IBrowseItemModel>();

            if (browseItemModels != null)
            {
                foreach (var browseItemModel in browseItemModels)
                {
                    if (browseItemModel?.Data is IKioskProduct kioskProduct)
                    {
                        shownKioskProducts.Add(kioskProduct);
                    }

                    if (!browseItemModel.IsBorderItem) { ttsbrowseItemModels.Add(browseItemModel); }    // Ignore "DisplayProductCornerBorder" controls.
                }
            }

            // Only log product changes, not every page change
            if (!AreProductListsIdentical(shownKioskProducts, PromoOfferState?.BrowseProductsShown))
            {
                var shownCount = shownKioskProducts?.Count ?? 0;

                // Update session state
                if (PromoOfferState != null)
                {
                    // Session state changes only when the shown products differ from the last
                    // recorded list, so paging back to identical content leaves it untouched.
                    PromoOfferState.BrowseProductsShown = shownKioskProducts;
                    PromoOfferState.TTSBrowseItemModelsShown = ttsbrowseItemModels;
                }
            }
        }

        private static bool AreProductListsIdentical(List<IKioskProduct> shownKioskProducts, List<IKioskProduct> browseProductsShown)
        {
            // Counts are compared as nullable ints: two null lists match, but an empty list
            // against a null one does not, so the first notification with no items still records
            // state. Each position must then hold title products with equal product ids, and any
            // non-title product makes the lists differ; for example [A, B] against [A, C] fails at
            // index 1.
            var areIdentical = (shownKioskProducts?.Count == browseProductsShown?.Count);

            if (areIdentical)
            {
                for (var idx = 0; idx < shownKioskProducts.Count; idx++)
                {
                    areIdentical = (shownKioskProducts[idx] is ITitleProduct) 
                        && (browseProductsShown[idx] is ITitleProduct)    
                        && (shownKioskProducts[idx] as ITitleProduct)?.ProductId == (browseProductsShown[idx] as ITitleProduct).ProductId;

                    if (!areIdentical) break;
                }
            }

            return areIdentical;
        }

        #endregion

        #region Item Selected Functions

        /// <summary>
        /// Checks if product is selected
        /// </summary>
        /// <param name="titleProduct">The selected product.</param>
        /// <returns>true if product selected</returns>
        private static bool IsProductSelected(ITitleProduct titleProduct, DisplayProductModelConstants displayProductModelConstants)
        {
            // Starts true, so a null title counts as selected.
            var isProductSelected = true;
            if (titleProduct != null)
            {
                // If the title is a rollup product, check each product to see
                // if all associated products in stock are already in the cart.  Set IsSelected
                // to false if any one product isn't in the cart.
                var titleRollupProduct = titleProduct as TitleRollupProduct;
                // For a rollup, every rentable product must be out of stock or already in the
                // cart. For example, two rentable in-stock products with only one in the cart give
                // false. A rollup with no rentable products stays true, and a missing cart service
                // counts as in the cart.
                if (titleRollupProduct != null)
                {
                    foreach (var product in titleRollupProduct.KioskProducts)
                    {
                        if(product.IsRentable)
                        {
                            // A rentable product counts as out of stock when it is not in stock,
                            // except under test version B for retail titles, where it never counts
                            // as out of stock.
                            var isOutOfStock = (displayProductModelConstants.OutOfStockTitleDetailsABTestVersion != "B"
                                           || product.TitleFamily != TitleFamily.Retail)
                                           && !product.InStock;

                            // Again, again, we don't care about out of stock rollup items if
                            // we have other in stock rollup items for the title. 
                            isProductSelected =
                                isProductSelected &&
                                (isOutOfStock ||
                                 (RentalShoppingCartService?.CurrentRentalShoppingCart.HasTitleItem(product.ProductId) ?? true));
                        }
                    }
                }
                else
                {
                    // A non-rollup title is selected when its product id is in the cart, or when
                    // the cart service is missing.
                    isProductSelected = RentalShoppingCartService?.CurrentRentalShoppingCart.HasTitleItem(titleProduct.ProductId) ?? true;
                }
            }

            return isProductSelected;
        }

        #endregion

        /// <summary>
        /// Creates and starts the idle timer for this view, which shows the offer timeout message when it expires.
        /// </summary>
        private static void CreateAndStartTimer()
        {
            var idleTimerService = ServiceLocator.Instance.GetService<IIdleTimerService>();
            var textToSpeechService = ServiceLocator.Instance.GetService<ITextToSpeechService>();

            // The timeout is 120000 with text to speech enabled and 25000 otherwise, and the same
            // value goes to both the timer and the timeout analytics event.
            var timeOut = textToSpeechService != null && textToSpeechService.TTSEnabled
                ? 120000
                : 25000;
            // The timer is registered under a fixed name so StopAndRemoveTimer can find it; a
            // missing timer service leaves the view without a timer.
            var idleTimer = idleTimerService?.CreateIdleTimer("PromoOfferBrowseViewTimer");
            idleTimer?.Initialize(timeOut, () =>
            {
                AnalyticsService?.AddTimeoutEvent(timeOut);
                // The popup takes three callbacks: one runs the timeout action, one pops the view
                // and runs the cancel action, and one only pops the view.
                MessagePopupViewController.ShowOfferTimeoutMessage(() =>
                {
                    _timeoutAction.Invoke();
                },
                () =>
                {
                    OrchestrationService.ViewGoBackSafe("PromoOfferBrowseViewController time out");
                    _cancelAction.Invoke();
                },
                () =>
                {
                    OrchestrationService.ViewGoBackSafe("PromoOfferBrowseViewController time out");
                });
            });
            idleTimer?.Start();
        }

        /// <summary>
        /// Stops and removes the timer instance.
        /// </summary>
        private static void StopAndRemoveTimer()
        {
            var idleTimerService = ServiceLocator.Instance.GetService<IIdleTimerService>();
            // Looks the timer up by the same fixed name, stops it and removes it from the service.
            idleTimerService?.GetIdleTimer("PromoOfferBrowseViewTimer")?.Stop();
            idleTimerService?.RemoveIdleTimer("PromoOfferBrowseViewTimer");
        }

        /// <summary>
        /// Configures the TTS controls for this view model if TTS is enabled
        /// </summary>
        /// <param name="browseViewModel">The view model that holds the model at the root of the UI</param>
        private static void ConfigureTTS(PromoOfferBrowseViewModel browseViewModel)
        {
            var textToSpeechService = ServiceLocator.Instance.GetService<ITextToSpeechService>();
            var viewUserControl = GetViewUserControl();

            // The speech control receives the view model lookup as a delegate, so it reads
            // whatever view model is current when the control is built rather than this instance.
            if (textToSpeechService != null &&
                textToSpeechService.TTSEnabled &&
                viewUserControl != null)
            {
                // Pass the model to the controller to construct the Speech control
                browseViewModel.OnGetSpeechControl = () => PromoOfferBrowseViewTextToSpeech.GetSpeechControl(GetViewModelFromView);
            }
        }

        #region Properties

        /// <summary>
        /// Session state for browse operations.
        /// </summary>
        private static IBrowseState BrowseState => Session.Session.Instance.BrowseState;
        /// <summary>
        /// Both properties read the session singleton on every access.
        /// </summary>
        private static IPromoOfferState PromoOfferState => Session.Session.Instance.PromoOfferState;
        #endregion

    }
}
