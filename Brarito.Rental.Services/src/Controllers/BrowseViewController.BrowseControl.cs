/*
 * Builds and drives the product grid of the browse view. ConfigureBrowseControl reads the shared
 * BrowseState and the kiosk configuration and builds a BrowseControlModel and a
 * DisplayGroupSelectionModel, choosing layout, page-number text, item list and the pool of item
 * controls. It then stores both on the BrowseViewModel and wires the grid's events to the handlers
 * below. Those handlers keep BrowseState up to date as pages turn, letter groups are picked, items
 * are opened, or items are added to the cart. Adding a title passes through stock, purchase and
 * promo checks before it reaches the cart, a popup or an out-of-stock dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Brarito.Rental.Model.Analytics;
using Brarito.Rental.Model.Browse;
using Brarito.Rental.Model.Session;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Services.Configuration;
using Brarito.Rental.Services.Controllers;
using Brarito.Rental.Services.KioskProduct;
using Brarito.Rental.UI;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.UI.Views;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Core;
using Brarito.KioskEngine.Environment;
using System.Collections.Concurrent;

namespace Brarito.Rental.Services.Controllers {
    public partial class BrowseViewController : BaseViewController {
        #region Methods
        /// <summary>
        /// Rebuilds the grid and group selector from BrowseState and the configuration, then
        /// replaces both on the view model. A null view model leaves everything unchanged. The
        /// current UI culture is applied first so that the Resources strings read below come out in
        /// the active language.
        /// </summary>
        private static void ConfigureBrowseControl(BrowseViewModel browseViewModel) {
            if (browseViewModel != null) {
                OrchestrationService.SetCurrentUICulture();
                browseViewModel.BackgroundImageVisibility = Visibility.Collapsed;
                BrowseControlModel browseProductControl = new BrowseControlModel();
                // A stored page number of 0 or below is raised to 1, so a fresh BrowseState opens
                // on the first page. Passing ProgramCode as the source marks this page change as
                // made by code rather than by the user.
                browseProductControl.SetPageNumber(Math.Max(BrowseState.PageNumber, 1), PageChangeSource.ProgramCode);
                string pageNumberText = Resources.browse_view_control_page_mask;
                // Brarito Plus mode and the Deals filter each get their own page-number mask. When
                // the bottom Brarito Plus movies button is shown in Spanish, the default mask is
                // kept instead. The A-to-Z sort always keeps the default mask here, since its page
                // number is hidden further down.
                if (BrowseFunctions.IsBraritoPlusBrowseMode && BrowseState?.BrowseSelectedSort != BrowseSelectedSort.AToZ) {
                    pageNumberText = (ShowBottomBraritoPlusMoviesButton() && OrchestrationService.IsCultureSpanish())
                        ? Resources.browse_view_control_page_mask
                        : Resources.brarito_plus_browse_view_control_page_mask;
                }
                else if (BrowseState.BrowseMode == BrowseViewFilter.Deals)
                {
                    pageNumberText = (ShowBottomBraritoPlusMoviesButton() && OrchestrationService.IsCultureSpanish())
                        ? Resources.browse_view_control_page_mask
                        : Resources.deals_browse_view_control_page_mask;
                }
                browseProductControl.PageNumberText = pageNumberText;
                browseProductControl.NoResultsText = Resources.filter_games_empty;
                // The games message is the default. It is swapped for the movies message only when
                // the title family is Movie, so any other family, or a null BrowseState, keeps the
                // games text.
                if (BrowseState?.TitleFamily == TitleFamily.Movie) {
                    browseProductControl.NoResultsText = Resources.filter_movies_empty;
                }
                browseProductControl.ShowNoResultsMessage = true;
                browseProductControl.BorderShadowVisibility = Visibility.Collapsed;
                // The group selector is built for every sort, but it is only made visible under
                // the A-to-Z sort further down.
                DisplayGroupSelectionModel browseGroupSelection = new DisplayGroupSelectionModel();
                browseGroupSelection.OnGroupSelectionItemClicked = BrowseViewModel_OnGroupSelectionItemClicked;
                browseProductControl.ShowBorderItems = Session.Session.Instance.BrowseState.BrowseSelectedSort != BrowseSelectedSort.AToZ;
                // Each call builds a new control model, so these handlers are attached to that new
                // instance. The static handlers below find the current model through GetViewModel
                // or BrowseState, not through the sender.
                browseProductControl.OnNotifyBrowseItemsShown += BrowseProductControl_OnNotifyBrowseItemsShown;
                browseProductControl.OnBrowseItemModelSelected += BrowseProductControl_OnDisplayProductModelSelected;
                browseProductControl.OnAddBrowseItemModel += BrowseProductControl_OnAddDisplayProductModel;
                // The handler runs on each page turn, whether the user or code caused it. Moving
                // to an equal or higher page is logged as BrowsePageNext, and only a lower page is
                // logged as BrowsePageBack.
                browseProductControl.OnPageChanged += (prevPageNumber, newPageNumber, pageChangeSource) => {
                    BrowseViewController.AnalyticsService?.AddButtonPressEvent(
                        (newPageNumber < prevPageNumber) ? "BrowsePageBack" : "BrowsePageNext");

                    // The new page is saved to BrowseState so that a later rebuild of the control
                    // opens on it (see the Math.Max above).
                    BrowseState.PageNumber = newPageNumber;

                    // In ADA mode the mini cart keeps the same page as the main grid. ProgramCode
                    // is passed so the mini cart treats this as a code-driven change.
                    if (IsADAMode) {
                        browseViewModel.MiniCartControlModel.SetPageNumber(newPageNumber, PageChangeSource.ProgramCode);
                    }

                    // Going back uses the page before the new one, and going forward uses the page
                    // after it. For example, 3 to 2 gives 1, and 2 to 3 gives 4. The same value is
                    // passed to both the main grid and the ADA mini cart.
                    int newStartProductIndex = newPageNumber < prevPageNumber ? newPageNumber - 1 : newPageNumber + 1;
                    ConfigureDisplayProductModelsForPage(browseProductControl, newStartProductIndex, isADAMiniCart: false, BrowseViewController._configuredBrowseItemModels);
                    if (IsADAMode) {
                        ConfigureDisplayProductModelsForPage(browseViewModel.MiniCartControlModel, newStartProductIndex, isADAMiniCart: true, BrowseViewController._configuredADAMiniCartBrowseItemModels);
                    }

                    // The message popup and the quit button text are refreshed after the items, so
                    // they reflect the page just configured.
                    ConfigureBrowseMessagePopupUserControl(browseViewModel);

                    UpdateQuitButtonsText();
                };

                // The A-to-Z sort uses a vertical list with the letter selector shown and no page
                // number. ADA mode gets a 5 by 2 grid with the selector placed lower, and other
                // modes get a 6 by 3 grid.
                if (BrowseState.BrowseSelectedSort == BrowseSelectedSort.AToZ) {
                    browseProductControl.LayoutDirection = BrowseLayoutDirection.Vertical;
                    browseProductControl.BrowseItemMargin = new Thickness(12, 0, 10,0);
                    
                    browseProductControl.ShowBorderItems = false;
                    browseGroupSelection.BrowseGroupSelectionVisibility = Visibility.Visible;
                    browseProductControl.PaddleOverlapWidth = 0;
                    browseProductControl.PageNumberVisibility = Visibility.Collapsed;
                    
                    if (IsADAMode) {
                        browseProductControl.RowCount = 5;
                        browseProductControl.ColumnCount = 2;
                        browseProductControl.Margin = new Thickness(0, 0, 0, 50);
                        browseGroupSelection.BrowseGroupSelectionMargin = new Thickness(38, 517, 38, 0);
                    }
                    else {
                        browseProductControl.RowCount = 6;
                        browseProductControl.ColumnCount = 3;
                        browseProductControl.Margin = new Thickness(0, 50, 0, 4);
                        browseGroupSelection.BrowseGroupSelectionMargin = new Thickness(38, 88, 38, 0);
                    }
                }
                else {
                    browseGroupSelection.BrowseGroupSelectionVisibility = Visibility.Collapsed;
                    // When the bottom page number is shown, the top one is hidden, so at most one
                    // of them is visible.
                    browseProductControl.BottomPageNumberVisibility = ShowBottomPageNumberText() ? Visibility.Visible : Visibility.Collapsed;
                    if (browseProductControl.BottomPageNumberVisibility == Visibility.Visible) {
                        browseProductControl.PageNumberVisibility = Visibility.Collapsed;
                    }

                    bool show10Titles = Configuration.Configuration.Instance.KioskSession.Browse.Show10Titles;
                    // Title text is forced on for Top Titles movies, whatever the ShowTitleText
                    // setting says. The same test picks the item control type in the loop below.
                    bool showTitleText = ((BrowseState.BrowseMode == BrowseViewFilter.TopTitles && BrowseState.TitleFamily == TitleFamily.Movie) || Configuration.Configuration.Instance.KioskSession.Browse.ShowTitleText);
                    // Defaults apply to 12-title pages without title text: overlap -8, margin
                    // 0/15/0/33, item margin 0/40/0/0. The branches below replace these only for
                    // the other three combinations of 10 titles and title text.
                    int paddleOverlap = -8;
                    Thickness margin = new Thickness(0, 15, 0, 33);
                    Thickness itemMargin = new Thickness(0, 40, 0, 0);

                    if (show10Titles) {
                        if (showTitleText) {
                            paddleOverlap = 24;
                            margin = new Thickness(0, 26, 0, 0);
                            itemMargin = new Thickness(0, 26, 0, 0);
                        }
                        else {
                            paddleOverlap = 10;
                            margin = new Thickness(0, 21, 0, 7);
                            itemMargin = new Thickness(0, 36, 0, 0);
                        }
                    }
                    else {
                        if (showTitleText) {
                            paddleOverlap = 12;
                            margin = new Thickness(0, 19, 0, 37);
                            itemMargin = new Thickness(0, 32, 0, 0);
                        }
                    }

                    browseProductControl.PaddleOverlapWidth = paddleOverlap;
                    browseProductControl.Margin = margin;
                    browseProductControl.BrowseItemMargin = itemMargin;
                    // Non-A-to-Z layouts are always two rows. Show10Titles gives 5 columns (10 per
                    // page), otherwise 6 columns (12 per page).
                    browseProductControl.RowCount = 2;
                    browseProductControl.ColumnCount = Configuration.Configuration.Instance.KioskSession.Browse.Show10Titles ? 5 : 6;
                }

                // The product list is stored on ApplicationState before the items are built from
                // it. Letter group headers are created only for the A-to-Z sort, and they are what
                // CreateAToZGroups and the group click handler look for.
                BaseViewController.ApplicationState.BrowseProducts = GetBrowseKioskProducts();
                browseProductControl.BrowseItems = CreateBrowseItemsFromKioskProducts(BaseViewController.ApplicationState.BrowseProducts,
                    createAlphaGroups: BrowseState?.BrowseSelectedSort == BrowseSelectedSort.AToZ,
                    isADAMiniCart: false,
                    visibleItemCount: browseProductControl.VisibleItemCount,
                    pageNumber: browseProductControl.PageNumber,
                    configuredBrowseItemModels: BrowseViewController._configuredBrowseItemModels);
                    
                if (BrowseState is not null) {
                    // The same list instance is shared with BrowseState, so later changes to the
                    // grid's items are visible there too.
                    BrowseState.BrowseItemModels = browseProductControl.BrowseItems;
                }

                // Three pages' worth of item controls are created. For example, 6 x 3 x 3 = 54 for
                // A-to-Z, 5 x 2 x 3 = 30 in ADA A-to-Z, and 2 x 5 x 3 = 30 or 2 x 6 x 3 = 36 for
                // the other layouts. The type of control follows the sort and the title-text rule.
                for (var i = 0; i < browseProductControl.RowCount * browseProductControl.ColumnCount * 3; i++) {
                    if (BrowseState.BrowseSelectedSort == BrowseSelectedSort.AToZ) {
                        browseProductControl.BrowseControls.Add(new DisplayProductAToZUserControl() {
                            Name = $"product_{(i + 1)}",
                        });
                    }
                    else if ((BrowseState.BrowseMode == BrowseViewFilter.TopTitles && BrowseState.TitleFamily == TitleFamily.Movie) || Configuration.Configuration.Instance.KioskSession.Browse.ShowTitleText) {
                        browseProductControl.BrowseControls.Add(new DisplayProductWithPriceBrowseUserControl() {
                            Name = $"product_{(i + 1)}",
                            HorizontalAlignment = HorizontalAlignment.Center,
                            VerticalAlignment = VerticalAlignment.Center,
                        });
                    }
                    else {
                        browseProductControl.BrowseControls.Add(new DisplayProductBrowseUserControl() {
                            Name = $"product_{(i + 1)}",
                            HorizontalAlignment = HorizontalAlignment.Center,
                            VerticalAlignment = VerticalAlignment.Center
                        });
                    }
                }

                if (BrowseState.BrowseSelectedSort == BrowseSelectedSort.AToZ) {
                    // The letter groups are built after the items exist, because a letter is
                    // enabled only if a matching group header is among these items.
                    browseGroupSelection.GroupSelectionItems = CreateAToZGroups(browseProductControl.BrowseItems);
                }

                // An empty result hides both page numbers so that only the no-results message
                // shows. A null item list leaves the page numbers as set above.
                if (browseProductControl.BrowseItems != null && browseProductControl.BrowseItems.Count == 0) {
                    browseProductControl.PageNumberVisibility = Visibility.Collapsed;
                    browseProductControl.BottomPageNumberVisibility = Visibility.Collapsed;
                }

                // Both models are assigned last, so the view only gets them once they are fully
                // configured.
                browseViewModel.BrowseGroupSelection = browseGroupSelection;
                browseViewModel.BrowseProductControlModel = browseProductControl;
            }
        }

        /// <summary>
        /// Event will fire every time BrowseProductControl changes page and binds movies to the product controls.
        /// This stores the current movies being shown. Currently, the entire browse product list will be streamed
        /// until selection is refactored to use browse item models. So this removes border items.
        /// </summary>
        /// <param name="browseItemModels"></param>
        /// <param name="parameter"></param>
        private static void BrowseProductControl_OnNotifyBrowseItemsShown(List<IBrowseItemModel> browseItemModels, object parameter) {
            // Two lists are built from one pass. The first holds every shown item whose data is a
            // kiosk product, border items included. The second holds every item that is not a
            // border item, whatever its data.
            List<IKioskProduct> kioskProductsShown = new List<IKioskProduct>();
            List<IBrowseItemModel> ttsBrowseItemModelsShown = new List<IBrowseItemModel>();
            if (browseItemModels != null) {
                foreach (var eachBrowseItemModel in browseItemModels) {
                    IKioskProduct kioskProduct = eachBrowseItemModel?.Data as IKioskProduct;
                    if (kioskProduct != null) {
                        kioskProductsShown.Add(kioskProduct);
                    }
                    if (!eachBrowseItemModel.IsBorderItem) {
                        ttsBrowseItemModelsShown.Add(eachBrowseItemModel);
                    }
                }
            }
            // BrowseState is replaced only when either list differs from the stored one, so an
            // unchanged page keeps the existing list instances. Both lists are always replaced
            // together, even if only one of them changed.
            if (!AreProductListsIdentical(kioskProductsShown, BrowseState.BrowseProductsShown) || !AreTTSBrowseItemModelsIdentical(ttsBrowseItemModelsShown, BrowseState.TTSBrowseItemModelsShown)) {
                BrowseState.BrowseProductsShown = kioskProductsShown;
                BrowseState.TTSBrowseItemModelsShown = ttsBrowseItemModelsShown;
            }
        }
        /// <summary>
        /// Check if new item models are different than old models.
        /// </summary>
        /// <param name="newBrowseItemModels"></param>
        /// <param name="oldBrowseItemModels"></param>
        private static bool AreTTSBrowseItemModelsIdentical(List<IBrowseItemModel> newBrowseItemModels, List<IBrowseItemModel> oldBrowseItemModels) {
            // Lists are equal only when both are non-null and the same length, and each position
            // holds title products with the same ProductId. A null stored list, as before the
            // first page is shown, always counts as different. So does an entry whose data is not
            // a title product, even in both lists.
            bool identicalLists = newBrowseItemModels != null && oldBrowseItemModels != null && newBrowseItemModels.Count == oldBrowseItemModels.Count;
            if (identicalLists) {
                for (var i = 0; i < newBrowseItemModels.Count; i++) {
                    ITitleProduct newKioskProduct = newBrowseItemModels[i]?.Data as ITitleProduct;
                    ITitleProduct oldKioskProduct = oldBrowseItemModels[i]?.Data as ITitleProduct;

                    identicalLists = (newKioskProduct != null && oldKioskProduct != null && newKioskProduct.ProductId == oldKioskProduct.ProductId);
                    if (!identicalLists) {
                        break;
                    }
                }
            }
            return identicalLists;
        }

        /// <summary>
        /// Fundamentally, these lists should always be the same. When a kiosk product in a browse product control
        /// is selected, it should be exactly the same instance as a kiosk product in the list that was just iterated
        /// over. Where the data provider builds the list of product kiosk products. This just compares each item to
        /// item, product id by product id to be sure.
        /// </summary>
        /// <param name="shownKioskProducts"></param>
        /// <param name="browseProductsShown"></param>
        /// <returns></returns>
        private static bool AreProductListsIdentical(List<IKioskProduct> shownKioskProducts, List<IKioskProduct> browseProductsShown) {
            // The comparison starts with the counts, using null-propagation. Matching counts then
            // require every position in both lists to be a title product with the same ProductId.
            // For example, [id 5, id 7] against [id 5, id 8] is false at index 1, and any
            // non-title product makes the lists differ.
            bool identicalLists = shownKioskProducts?.Count == browseProductsShown?.Count;
            if (identicalLists) {
                for (var i = 0; i < shownKioskProducts.Count; i++) {
                    identicalLists = (
                        shownKioskProducts[i] is ITitleProduct &&
                        browseProductsShown[i] is ITitleProduct &&
                        (shownKioskProducts[i] as ITitleProduct)?.ProductId == (browseProductsShown[i] as ITitleProduct).ProductId);
                    if (!identicalLists) {
                        break;
                    }
                }
            }
            
            return identicalLists;
        }

        /// <summary>
        /// Handles a tap on a letter in the A-to-Z selector. The handler records the letter,
        /// highlights it, and jumps the grid to the page where that letter's header appears.
        /// Nothing happens if the view model has no group items or the tapped item has no name.
        /// </summary>
        private static void BrowseViewModel_OnGroupSelectionItemClicked(DisplayGroupSelectionItemModel displayGroupSelectionItemModel) {
            BrowseViewModel browseViewModel = GetViewModel<BrowseViewModel>();
            if (browseViewModel?.BrowseGroupSelection?.GroupSelectionItems != null) {
                if (displayGroupSelectionItemModel?.Name != null) {
                    BrowseState.SelectedAlphaGroupName = displayGroupSelectionItemModel.Name;
                    foreach (var groupSelectionItem in browseViewModel.BrowseGroupSelection.GroupSelectionItems) {
                        // A disabled letter is never marked selected, even when it is the one
                        // tapped. The stored SelectedAlphaGroupName still changes, though.
                        groupSelectionItem.IsSelected = groupSelectionItem.IsEnabled && groupSelectionItem.Name == displayGroupSelectionItemModel?.Name;
                    }
                    // The matching group header inside the grid items is marked selected as well,
                    // so the letter button and the header stay in step.
                    foreach (var browseItemModel in browseViewModel.BrowseProductControlModel.BrowseItems.Where(x => x is DisplayGroupModel)) {
                        DisplayGroupModel displayGroupModel = browseItemModel as DisplayGroupModel;
                        if (displayGroupModel != null) {
                            displayGroupModel.IsSelected = ((BrowseItemModel)displayGroupModel).Name == displayGroupSelectionItemModel.Name;
                        }
                    }
                    DisplayGroupModel firstDisplayItem = browseViewModel?.BrowseProductControlModel?.BrowseItems?.FirstOrDefault(x => x is DisplayGroupModel && ((BrowseItemModel)(x as DisplayGroupModel)).Name == displayGroupSelectionItemModel.Name) as DisplayGroupModel;
                    // When no header matches the letter, FirstOrDefault yields null and the index
                    // is -1, so the page is left as it is.
                    int firstDisplayItemIndex = browseViewModel?.BrowseProductControlModel?.BrowseItems?.IndexOf(firstDisplayItem) ?? -1;
                    if (firstDisplayItemIndex > -1) {
                        // The first header's item index is mapped to its page through the control
                        // model. UserGroupSelection marks this as a user-driven change, and the
                        // OnPageChanged handler then stores the page and reconfigures the items.
                        browseViewModel.BrowseProductControlModel.SetPageNumber(browseViewModel?.BrowseProductControlModel.GetPageOfBrowseItemIndex(firstDisplayItemIndex) ?? 1, PageChangeSource.UserGroupSelection);
                    }
                }
            }
        }

        /// <summary>
        /// Instead of having a pre-set list of options that are only delivered to the view at load,
        /// simplify the creation here to keep it all in one place. Each time the browse view loads, we
        /// calculate which options apply to this list. 
        /// </summary>
        /// <param name="browseItems"></param>
        /// <returns></returns>
        private static List<DisplayGroupSelectionItemModel> CreateAToZGroups(List<IBrowseItemModel> browseItems) {
            // Always builds 27 options: "#" followed by A to Z, in that order. A letter is enabled
            // only if the browse items contain a group header with that exact name. For example,
            // if no title starts with Q, "Q" is disabled. The option matching
            // BrowseState.SelectedAlphaGroupName is pre-selected.
            List<DisplayGroupSelectionItemModel> groupSelectionItems = new List<DisplayGroupSelectionItemModel>();
            List<string> groupNames = new List<string>() { "#" };
            for (int i = 65; i < 91; i++) { // ASCII CODE A = 65 to Z = 90
                groupNames.Add(((char)i).ToString());
            }
            // Both brushes are looked up once and shared by every option. The text styles are
            // looked up again for each option.
            LinearGradientBrush unselectedGradientBrush = GetResource<LinearGradientBrush>(GetViewUserControl(), "group_selection_item_unselected_background");
            LinearGradientBrush selectedGradientBrush = GetResource<LinearGradientBrush>(GetViewUserControl(), "group_selection_item_selected_background");

            foreach (string eachGroupName in groupNames) {
                bool enableGroup = browseItems.Any(x => x is DisplayGroupModel && ((BrowseItemModel)(DisplayGroupModel)x).Name == eachGroupName);
                groupSelectionItems.Add(new DisplayGroupSelectionItemModel() {
                    Name = eachGroupName,
                    EnableTextStyle = WPFFunctions.GetStyle(GetViewUserControl(), "group_selection_item_enabled"),
                    DisabledTextStyle = WPFFunctions.GetStyle(GetViewUserControl(), "group_selection_item_disabled"),
                    SelectedBackgroundBrush = selectedGradientBrush,
                    UnselectedBackgroundBrusch = unselectedGradientBrush,
                    IsEnabled = enableGroup,
                    IsSelected = eachGroupName == BrowseState.SelectedAlphaGroupName
                });
            }

            return groupSelectionItems;
        }

        /// <summary>
        /// Opens the tapped title from the grid. The selected product is recorded in BrowseState,
        /// along with the view it was opened from, before any view change. Movies, games and
        /// rollups that are title products are handled, and any other product type is ignored after
        /// being recorded.
        /// </summary>
        private static void BrowseProductControl_OnDisplayProductModelSelected(IBrowseItemModel browseItemModel, object parameter) {
            // In Brarito Plus browse mode, selecting an item does nothing, and the selected
            // product is not recorded.
            if (browseItemModel.Data is IKioskProduct kioskProduct && !BrowseFunctions.IsBraritoPlusBrowseMode) {
                BrowseState.BrowseSelectionSelectedProduct = kioskProduct;
                switch (kioskProduct.KioskProductType) {
                    case KioskProductType.Movie: // Fall Through
                    case KioskProductType.Game: // Fall Through
                    case KioskProductType.TitleRollup: {
                            if (kioskProduct is ITitleProduct titleProduct) {
                                IViewService viewService = ServiceLocator.Instance.GetService<IViewService>();
                                if (BrowseState != null && viewService != null) {
                                    // The view on top of the stack is recorded, so the product
                                    // detail flow knows which view opened it.
                                    BrowseState.ProductDetailShownFromView = viewService.Peek();
                                }
                                PrepareToLeaveBrowseView();
                                BrowseViewController.AnalyticsService?.AddButtonPressEvent("BrowseViewDisplayProductButton")?.AddData(Brarito.Rental.Model.Analytics.ProductData.ToProductData(titleProduct));
                                // The detail view opens only while browse_view is the top view.
                                // Otherwise the tap is logged and ignored, which keeps a late tap
                                // from opening details over another view.
                                if (OrchestrationService.PeekView() == "browse_view") {
                                    if (BrowseState.ShowingBrowseMessagePopup) {
                                        CloseBrowseMessagePopupUserControl();
                                        BrowseState.ShowingBrowseMessagePopup = true;
                                    }
                                    DisplayProductModel displayProductModel = browseItemModel as DisplayProductModel;
                                        // A title showing either watch-options button opens the
                                        // watch-options popup with its own model instead of
                                        // product detail. The break leaves the switch, so
                                        // product_detail_view is skipped.
                                        if (displayProductModel != null && (displayProductModel.WatchOptionsVisibility == Visibility.Visible || displayProductModel.WatchOptionsAZVisibility == Visibility.Visible)) {
                                            BrowseViewController.AnalyticsService?.AddButtonPressEvent("BrowseWatchOptions")?.AddData(Brarito.Rental.Model.Analytics.ProductData.ToProductData(titleProduct));
                                            displayProductModel.ConfigureForTitleDetail();
                                            displayProductModel.IsTitleDetailsFlag = false;
                                            TitleDetailsController.PopulateTitleDetailProperties(displayProductModel, false);
                                            OrchestrationService.ViewShow(
                                                "title_details_watch_options_popup_view",
                                                new TitleDetailsWatchOptionsPopupViewParameter() {
                                                    DisplayProductModel = displayProductModel
                                                });
                                            break;
                                        }
                                    OrchestrationService.ViewShow("product_detail_view");
                                }
                                else {
                                    LogHelper.Instance.Log("Not opening view product_detail_view because the browse_view is not the current view.");
                                }
                            }
                            break;
                        }
                    default: {
                            break;
                        }
                }
            }
        }

        private static void PrepareToLeaveBrowseView() {
            BrowseViewModel browseViewModel = GetViewModel<BrowseViewModel>();
        }

        /// <summary>
        /// Used to process adding something to the user's cart from this view.
        /// </summary>
        /// <param name="browseItemModel"></param>
        /// <param name="parameter">Products in rollups are going to be OutOfStock if one or more are OutOfStock. They
        /// will only be InStock if all are so we need to allow them to add if in "coming soon" mode which has a parameter
        /// set.</param>
        private static void BrowseProductControl_OnAddDisplayProductModel(IBrowseItemModel browseItemModel, object parameter) {
            // The coming-soon parameter is checked before any type or stock check. This is how
            // rollups that report OutOfStock can still be opted into in coming-soon mode.
            if (parameter?.ToString() == BrowseFunctions.Constants.ComingSoon) {
                ProcessComingSoonOptin(browseItemModel);
                return;
            }

            // Nothing is added unless the item carries a kiosk product and the browse view model
            // is available.
            if (browseItemModel.Data is IKioskProduct kioskProduct && GetViewModel<BrowseViewModel>() is not null) {
                switch (kioskProduct.KioskProductType) {
                    case KioskProductType.Movie: // Fall Through
                    case KioskProductType.Game: {
                        BrowseViewController.AnalyticsService?.AddButtonPressEvent("BrowseAddItem").AddData(Brarito.Rental.Model.Analytics.ProductData.ToProductData(kioskProduct as ITitleProduct));

                        // This ProductId goes straight to AddProductToCart with true as the second
                        // argument, skipping the stock and multi-night logic in
                        // ProcessAddTitleProduct.
                        if ((kioskProduct as ITitleProduct)?.ProductId == 1139) {
                            BrowseFunctions.AddProductToCart(kioskProduct as ITitleProduct, true);
                        }
                        else {
                            ProcessAddTitleProduct(kioskProduct as ITitleProduct);
                        }
                        break;
                    }
                    case KioskProductType.TitleRollup: {
                        BrowseViewController.AnalyticsService?.AddButtonPressEvent("BrowseAddItem").AddData(Brarito.Rental.Model.Analytics.ProductData.ToProductData(kioskProduct as ITitleProduct));
                        TitleRollupProduct titleRollup = kioskProduct as TitleRollupProduct;
                        // A null rollup gives 0, so it does not match this ProductId. It then
                        // falls through to the checks below.
                        if ((titleRollup?.ProductId ?? 0) == 1139) {
                            BrowseFunctions.AddProductToCart(titleRollup as ITitleProduct, true);
                        }
                        else if (!BrowseFunctions.IsPurchase && titleRollup.KioskProducts.Count == 1) {
                            // If we find ourselves attempting to add a rollup that fits here we might be looking at
                            // something with a PVOD or an EST within the cart. This click means nothing until the PVOD/EST
                            // is resolved in the cart. All other conditions will have a length of 1 because they are just
                            // one title.
                            ProcessAddTitleProduct(kioskProduct as ITitleProduct);
                        }
                        else {
                            // Purchase mode shows the purchase popup, and rental mode shows the
                            // rental popup. For the rental popup, the fourth argument is false in
                            // Brarito Plus mode and true otherwise.
                            if (BrowseFunctions.IsPurchase) {
                                BrowseFunctions.ShowPurchasePopupView(titleRollup, BrowseFunctions.IsPurchase, null, true, null, false);
                            }
                            else {
                                BrowseFunctions.ShowRentalPopupView(titleRollup, 
                                    BrowseFunctions.IsPurchase, 
                                    null, 
                                    !BrowseFunctions.IsBraritoPlusBrowseMode, 
                                    null, 
                                    true);
                            }
                        }
                        break;
                    }
                    default: {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Update to use the Browse Session State and directly interact with the target items to be added rather than leaving
        /// the unpredictable look up of the ApplicationState implementation and figuring things out from there.
        /// </summary>
        /// <param name="titleProduct"></param>
        private static void ProcessAddTitleProduct(ITitleProduct titleProduct) {
            // Purchases skip the stock check. A rental that is not in stock goes to the
            // out-of-stock dialog instead of the cart.
            if (titleProduct.InStock || BrowseFunctions.IsPurchase) {
                IRentalShoppingCart shoppingCart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>()?.CurrentRentalShoppingCart;
                // True when the cart has made an in-cart promo offer that has not been cancelled.
                // In that case the multi-night flow is skipped.
                bool shoppingCartInPromoOfferCancel = shoppingCart != null && shoppingCart.InCartPromoOfferMade && !shoppingCart.InCartPromoOfferCancel;
                // The multi-night flow is used only for rentals outside Brarito Plus mode with no
                // pending promo offer. Everything else goes through the shared add path, with the
                // free one-night benefit set only in Brarito Plus mode.
                if ((titleProduct.HasMultiNightPrice ||
                        (titleProduct.IsSellableAndInStock && (titleProduct.IsMovie || titleProduct.IsGame))) &&
                    !BrowseFunctions.IsPurchase && !shoppingCartInPromoOfferCancel && !BrowseFunctions.IsBraritoPlusBrowseMode) {
                    BrowseFunctions.AddMultiNightPricedProductToCart(titleProduct, "browse_view");
                }
                else {
                    // The shared path is used in Brarito Plus mode with the free one-night rental
                    // benefit id. Purchases, and rentals while a promo offer is pending, use it
                    // with a null benefit. In every case PricingRecord is null and
                    // MovieDetailsView is the item source.
                    var parameters = new AddProductToCartParameters() {
                                                TitleProduct = titleProduct,
                                                IsPurchase = BrowseFunctions.IsPurchase,
                                                PricingRecord = null,
                                                ItemSourceType = ItemSourceType.MovieDetailsView,
                                                BraritoPlusBenefitId = BrowseFunctions.IsBraritoPlusBrowseMode
                                                    ? (int?)BraritoPlusBenefitType.FreeOneNightRental
                                                    : null
                    };

                    BrowseFunctions.SetBraritoPlusFreeOneNightRentalOrAddProductToCart(parameters);
                }
            }
            else {
                ShowOutOfStockOptionsDialog(titleProduct);
            }
        }

        /// <summary>
        /// Shows an option dialog headed with the product name and the out-of-stock message. It has
        /// a Cancel command and one Related Movies button. Each action logs an analytics button
        /// press before acting.
        /// </summary>
        private static void ShowOutOfStockOptionsDialog(ITitleProduct kioskProduct) {
            OptionSelectionDialogInfo dialogOptionInfo = new OptionSelectionDialogInfo() {
                ViewAnalyticsName = "message_popup_view",
                ViewAnalyticsContext = "OutOfStockDialog",
                HeaderText = kioskProduct.ProductName,
                CancelButtonText = Resources.cancel_button,
                CancelCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), () => {
                    BrowseViewController.AnalyticsService?.AddButtonPressEvent("BrowseOutOfStockCancel");
                    // Cancel goes back one view and passes OutOfStockDialogCancel to the view
                    // service.
                    ServiceLocator.Instance.GetService<IViewService>()?.GoBack("OutOfStockDialogCancel");
                }),
                DescriptionText = Resources.out_of_stock_movie_message
            };

            ObservableCollection<ButtonData> buttonData = new ObservableCollection<ButtonData>();
            buttonData.Add(new ButtonData(Resources.related_movies,
                DynamicRouting.RegisterRoutedCommand(
                    new DynamicRoutedCommand(),
                    routedEventArgsAction: () => {
                        BrowseViewController.AnalyticsService?.AddButtonPressEvent("BrowseOutOfStockRelatedMovies");
                        // Related Movies opens the related-products dialog for the same title that
                        // was out of stock.
                        BrowseFunctions.ShowRelatedProductsDialog(kioskProduct);
                    })));
            dialogOptionInfo.ButtonData = buttonData;

            OrchestrationService.ViewShow("option_selection_dialog_view", dialogOptionInfo);
        }
        #endregion
    }
}
