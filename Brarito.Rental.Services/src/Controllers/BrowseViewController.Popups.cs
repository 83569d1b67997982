/*
 * Builds the filter buttons for the browse screen and runs two overlays on it: a timed message
 * popup and a tooltip. CreateBrowseFilters reads the shared static BrowseState, ADA mode and
 * configuration to decide which buttons exist and which are selected, visible and deselectable.
 * GetRentalPriceText turns a title's lowest one-night price into a label. The popup is opened by
 * ConfigureBrowseMessagePopupUserControl, which starts a named timer; the timer callback and the
 * close button both end in CloseBrowseMessagePopupUserControl. The tooltip setup adds an
 * application-wide input hook and keeps it in static properties, so the first left click on the
 * browse view, or a click on the tooltip, hides the tooltip and removes the hook.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Analytics;
using Brarito.Rental.Model.Browse;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Orchestration;
using Brarito.Rental.Model.Pricing;
using Brarito.Rental.Model.Session;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.UI;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;

namespace Brarito.Rental.Services.Controllers
{
    public partial class BrowseViewController : BaseViewController
    {
        private static List<long> _configuredBrowseItemModels = new List<long>();
        private static List<long> _configuredADAMiniCartBrowseItemModels = new List<long>();
        /// <summary>
        /// These bounds only format the button captions. The filter parameters below repeat the
        /// same literals, so changing a range means editing both places.
        /// </summary>
        private static readonly decimal _lowRangeTop = 3.99M;
        private static readonly decimal _midRangeBottom = 4.99M;
        private static readonly decimal _midRangeTop = 5.99M;
        private static readonly decimal _topRangeBottom = 6.99M;
        private static readonly decimal _lowCutoffPrice = 3.99M;
        private static readonly decimal _highCutoffPrice = 5.99M;
        /// <summary>
        /// This value is both the low and the high bound of the 99-cent filter, so that filter
        /// matches one exact price.
        /// </summary>
        private static readonly decimal _rentalPrice = 0.99M;

        /// <summary>
        /// Returns a new list in display order on every call. Selection comes from
        /// BrowseState.BrowseSelectedSort, and for price buttons also from the stored price range;
        /// visibility comes from the Show and Should helpers. Captions for non-price buttons are
        /// filled in by the final loop.
        /// </summary>
        private static List<BrowseFilter> CreateBrowseFilters(IConfiguration configuration)
        {
            List<BrowseFilter> list = new List<BrowseFilter>();
            IBrowseState browseState = BrowseState;
            int height = 32;
            // ADA mode uses narrower buttons: the shared width is 77 there and 96 otherwise.
            int width = IsADAMode ? 77 : 96;
            // Buttons are marked deselectable only outside ADA mode. Filters that never set
            // IsDeselectable keep the BrowseFilter default.
            bool flag = !IsADAMode;
            bool showAZFilter = ShowBottomAZButton();

            // Sort by A-Z
            list.Add(new BrowseFilter()
            {
                ButtonType = BrowseFilterType.Alpha,
                Name = "abc_button",
                Height = height,
                Width = IsADAMode ? 56 : 93,
                IsSelected = (browseState.BrowseSelectedSort == BrowseSelectedSort.Alphabetical),
                IsDeselectable = flag,
                IsVisible = showAZFilter,
            });

            // Sort by For Sale
            bool showComingSoonFilter = ShowBottomForSaleButton();
            // This button leaves IsDeselectable unset, so it keeps the default whatever the mode.
            list.Add(new BrowseFilter
            {
                ButtonType = BrowseFilterType.ForSale,
                Name = "for_sale_button",
                Height = height,
                Width = width,
                IsSelected = (browseState.BrowseSelectedSort == BrowseSelectedSort.ForSale),
                IsVisible = showComingSoonFilter
            });

            // Add buttons on browse view for ABTest for price filters on browse
            if (browseState.TitleFamily == TitleFamily.Movie)
            {
                // The visibility is computed once and applied to every price button, whichever
                // version adds them.
                bool showBrowsePriceRangeFilters = ShowPriceRangeFilterButtons();
                // Version "A" adds three range buttons, but only outside ADA mode. "C" and "D"
                // each add one cutoff button. Any other value, or "A" in ADA mode, adds no price
                // button.
                string abTestVersionForPriceFiltersOnBrowse = configuration.PriceFiltersOnBrowseABTestVersion;

                // Add buy $3.99 and under logic
                if (abTestVersionForPriceFiltersOnBrowse == "A" && !IsADAMode)
                {
                    // Selected only when the sort is ForSale and the stored range's high bound is
                    // 3.99. For example, a stored high of 3.99 under the Alphabetical sort leaves
                    // this button unselected.
                    BrowseFilter browseFilterLow3Dot99 = new BrowseFilter()
                    {
                        ButtonType = BrowseFilterType.Price,
                        Name = "price_range_low_button",
                        Height = height,
                        Width = 136,
                        IsSelected = (browseState.BrowseSelectedSort == BrowseSelectedSort.ForSale && browseState.BrowsePriceRangeFilter?.PriceRangeHigh == 3.99M),
                        IsVisible = showBrowsePriceRangeFilters,
                        Parameter = new BrowsePriceRangeParameter() { PriceRangeHigh = 3.99M, analtyicsString = "buy399range" },
                        IsDeselectable = flag,
                    };
                    // Price buttons get their Text here because the final loop skips the Price
                    // type. The resource is a format string, and "0.00" renders 3.99 as "3.99".
                    browseFilterLow3Dot99.Text = string.Format(Resources.price_range_low_button, _lowRangeTop.ToString("0.00"));
                    list.Add(browseFilterLow3Dot99);

                    // Add buy $4.99 - $5.99 logic
                    BrowseFilter browseFilterMid499To599 = new BrowseFilter()
                    {
                        ButtonType = BrowseFilterType.Price,
                        Name = "price_range_mid_button",
                        Height = height,
                        Width = 127,
                        IsSelected = (browseState.BrowseSelectedSort == BrowseSelectedSort.ForSale && browseState.BrowsePriceRangeFilter?.PriceRangeHigh == 5.99M),
                        IsVisible = showBrowsePriceRangeFilters,
                        Parameter = new BrowsePriceRangeParameter()
                        {
                            PriceRangeLow = 4.99M,
                            PriceRangeHigh = 5.99M,
                            analtyicsString = "buymidrange",
                        },
                        IsDeselectable = flag,
                    };
                    // Both placeholders are filled with two-decimal text, giving "4.99" and
                    // "5.99".
                    browseFilterMid499To599.Text = string.Format(Resources.price_range_mid_button, _midRangeBottom.ToString("0.00"), _midRangeTop.ToString("0.00"));
                    list.Add(browseFilterMid499To599);

                    // Add buy $6.99 and up logic
                    BrowseFilter browseFilterTop6Dot99 = new BrowseFilter()
                    {
                        ButtonType = BrowseFilterType.Price,
                        Name = "price_range_high_button",
                        Height = height,
                        Width = width,
                        IsSelected = (browseState.BrowseSelectedSort == BrowseSelectedSort.ForSale && browseState.BrowsePriceRangeFilter?.PriceRangeLow == 6.99M),
                        IsVisible = showBrowsePriceRangeFilters,
                        Parameter = new BrowsePriceRangeParameter()
                        {
                            PriceRangeLow = 6.99M,
                            analtyicsString = "buy699range",
                        },
                        IsDeselectable = flag,
                    };
                    // This button is matched on its low bound of 6.99 because its parameter has no
                    // upper bound.
                    browseFilterTop6Dot99.Text = string.Format(Resources.price_range_high_button, _topRangeBottom.ToString("0.00"));
                    list.Add(browseFilterTop6Dot99);
                }
                // Add buy $3.99 and under / $5.99 and under dynamic button
                else if (abTestVersionForPriceFiltersOnBrowse == "C")
                {
                    // Does not set IsDeselectable. It matches any stored range with a high of
                    // 3.99, including one saved by a version "A" button, because both write the
                    // same PriceRangeHigh.
                    BrowseFilter browseFilterLow3Dot99 = new BrowseFilter()
                    {
                        ButtonType = BrowseFilterType.Price,
                        Name = "price_cutoff_low_button",
                        Height = height,
                        Width = 136,
                        IsSelected = (browseState.BrowseSelectedSort == BrowseSelectedSort.ForSale && browseState.BrowsePriceRangeFilter?.PriceRangeHigh == 3.99M),
                        IsVisible = showBrowsePriceRangeFilters,
                        Parameter = new BrowsePriceRangeParameter() { PriceRangeHigh = 3.99M, analtyicsString = "buy399" },
                    };
                    browseFilterLow3Dot99.Text = string.Format(Resources.price_range_low_button, _lowRangeTop.ToString("0.00"));
                    list.Add(browseFilterLow3Dot99);
                }
                else if (abTestVersionForPriceFiltersOnBrowse == "D")
                {
                    // Selection uses the same test as the version "A" mid-range button, a stored
                    // high bound of 5.99.
                    BrowseFilter browseFilterHigh5Dot99 = new BrowseFilter()
                    {
                        ButtonType = BrowseFilterType.Price,
                        Name = "price_cutoff_high_button",
                        Height = height,
                        Width = 136,
                        IsSelected = (browseState.BrowseSelectedSort == BrowseSelectedSort.ForSale && browseState.BrowsePriceRangeFilter?.PriceRangeHigh == 5.99M),
                        IsVisible = showBrowsePriceRangeFilters,
                        Parameter = new BrowsePriceRangeParameter() { PriceRangeHigh = 5.99M, analtyicsString = "buy599" },
                    };
                    browseFilterHigh5Dot99.Text = string.Format(Resources.price_range_low_button, _highCutoffPrice.ToString("0.00"));
                    list.Add(browseFilterHigh5Dot99);
                }
            }

            // ADA movie browsing gets a Popular Picks button here and the genre buttons in the
            // next block, all at a fixed width of 77. Each button's selection comes from
            // IsGenreButtonSelected.
            if (IsADAMode && BrowseState.TitleFamily == TitleFamily.Movie)
            {
                // Sort by Popular Picks
                list.Add(new BrowseFilter
                {
                    ButtonType = BrowseFilterType.Top20,
                    Name = "top_20_filter_button",
                    Height = height,
                    Width = 77,
                    IsSelected = IsGenreButtonSelected(BrowseSelectedSort.Top20, Genres.Top20Movies),
                });
            }

            // Genre buttons in ADA mode
            if (IsADAMode && BrowseState.TitleFamily == TitleFamily.Movie)
            {
                // Sort by Action & Adventure
                list.Add(new BrowseFilter
                {
                    ButtonType = BrowseFilterType.Action,
                    Name = "action_filter_button",
                    Height = height,
                    Width = 77,
                    IsSelected = IsGenreButtonSelected(BrowseSelectedSort.Action, Genres.Action),
                });

                // Sort by Drama
                list.Add(new BrowseFilter
                {
                    ButtonType = BrowseFilterType.Drama,
                    Name = "drama_filter_button",
                    Height = height,
                    Width = 77,
                    IsSelected = IsGenreButtonSelected(BrowseSelectedSort.Drama, Genres.Drama),
                });

                // Sort by Comedy
                list.Add(new BrowseFilter
                {
                    ButtonType = BrowseFilterType.Comedy,
                    Name = "comedy_filter_button",
                    Height = height,
                    Width = 77,
                    IsSelected = IsGenreButtonSelected(BrowseSelectedSort.Comedy, Genres.Comedy),
                });

                // Sort by Horror
                list.Add(new BrowseFilter
                {
                    ButtonType = BrowseFilterType.Horror,
                    Name = "horror_filter_button",
                    Height = height,
                    Width = 77,
                    IsSelected = IsGenreButtonSelected(BrowseSelectedSort.Horror, Genres.Horror),
                });

                // Sort by Family
                list.Add(new BrowseFilter
                {
                    ButtonType = BrowseFilterType.Family,
                    Name = "family_filter_button",
                    Height = height,
                    Width = 77,
                    IsSelected = IsGenreButtonSelected(BrowseSelectedSort.Family, Genres.Family),
                });
            }

            // Sort by Coming Soon
            list.Add(new BrowseFilter
            {
                ButtonType = BrowseFilterType.ComingSoon,
                Name = "coming_soon_button",
                Height = height,
                Width = 135,
                IsSelected = (browseState.BrowseSelectedSort == BrowseSelectedSort.ComingSoon),
                IsVisible = ShouldShowComingSoon(),
                IsDeselectable = flag
            });

            // Sort by $0.99 Sale
            list.Add(new BrowseFilter
            {
                ButtonType = BrowseFilterType._99cent,
                Name = "_99_cents_filter_button",
                Height = height,
                Width = width,
                IsSelected = (browseState.BrowseSelectedSort == BrowseSelectedSort.NinetyNineCentBluRayDvdFilter),
                Parameter = new BrowsePriceRangeParameter()
                {
                    PriceRangeLow = _rentalPrice,
                    PriceRangeHigh = _rentalPrice,
                },
                IsVisible = ShouldShow99Cents(),
                IsDeselectable = flag
            });

            // Sort by Sony Sweepstakes
            list.Add(new BrowseFilter
            {
                ButtonType = BrowseFilterType.SonySweepstakes,
                Name = "sony_sweepstakes_filter_button",
                Height = height,
                Width = width,
                IsSelected = (browseState.BrowseSelectedSort == BrowseSelectedSort.SonySweepstakesFilter),
                IsVisible = ShouldShowSonySweepstakes(),
                IsDeselectable = flag
            });

            // Sort by Deals
            list.Add(new BrowseFilter
            {
                ButtonType = BrowseFilterType.Deals,
                Name = "deals_button",
                Height = height,
                Width = 93,
                IsSelected = (browseState.BrowseSelectedSort == BrowseSelectedSort.Deals),
                IsVisible = ShouldShowDeals(),
                IsDeselectable = flag
            });

            // Selected buttons that are also deselectable get IsButtonEnabled set to true; every
            // other button keeps its default. Every non-price Name must have a matching resource
            // string, because the text is looked up by Name and uppercased.
            foreach (BrowseFilter browseFilter in list)
            {
                if (browseFilter.IsSelected && browseFilter.IsDeselectable)
                {
                    browseFilter.IsButtonEnabled = true;
                }
                if (browseFilter.ButtonType != BrowseFilterType.Price)
                {
                    browseFilter.Text = Resources.ResourceManager.GetString(browseFilter.Name).ToUpper();
                }
            }
            return list;
        }

        /// <summary>
        /// Returns true when the current sort is this button's own sort. Otherwise, in ADA mode
        /// under any sort except Alphabetical or ForSale, it falls back to the stored genre. For
        /// example, in ADA mode with the ComingSoon sort and Genre set to Drama, the Drama button
        /// is selected.
        /// </summary>
        private static bool IsGenreButtonSelected(BrowseSelectedSort genreSort, Genres genre)
        {
            if (BrowseState.BrowseSelectedSort == genreSort)
            {
                return true;
            }

            if (BrowseState.BrowseSelectedSort != BrowseSelectedSort.Alphabetical && BrowseState.BrowseSelectedSort != BrowseSelectedSort.ForSale && IsADAMode)
            {
                return BrowseState.Genre == genre;
            }

            return false;
        }

        /// <summary>
        /// A rollup title is expanded into its kiosk products; a plain product stands alone. Only
        /// rentable, in-stock products count, and none gives an empty string. For example,
        /// one-night prices of 1.99 and 2.99 give "$1.99+", while two products both at 1.99, or a
        /// single product, give "$1.99".
        /// </summary>
        private static string GetRentalPriceText(ITitleProduct titleProduct)
        {
            List<ITitleProduct> titleRollupProducts = !(titleProduct is ITitleRollupProduct) ? new List<ITitleProduct>() { titleProduct } : (titleProduct as ITitleRollupProduct).KioskProducts;
            List<ITitleProduct> list = titleRollupProducts.Where((ITitleProduct tp) => tp.IsRentableAndInStock).ToList();
            if (list.Count == 0)
            {
                return string.Empty;
            }

            // Min skips null prices, so products without a pricing record do not lower the result.
            // If every lookup is null, price is null and the text becomes just "$".
            decimal? price = list.Min((ITitleProduct tp) => Core.ServiceLocator.Instance.GetService<IPricingService>()?.GetOneDayProductPricingRecord(tp.ProductId)?.InitialNight);


            // Here plus is true when no "+" suffix is needed: either a single product remains, or
            // every product's price equals the minimum. The pricing service is resolved again for
            // each product in this pass.
            bool plus = list.Count == 1 || list.All((ITitleProduct tp) => Core.ServiceLocator.Instance.GetService<IPricingService>()?.GetOneDayProductPricingRecord(tp.ProductId)?.InitialNight == price);
            return $"${price:F2}{(plus ? "" : "+")}";
        }

        /// <summary>
        /// Guards run in order: a null model, then the popup feature being disabled, then the
        /// request and page checks, then the cart state. A fresh model replaces the previous one on
        /// each call, so the click handlers attach only to the current model.
        /// </summary>
        private static void ConfigureBrowseMessagePopupUserControl(BrowseViewModel browseViewModel)
        {
            if (browseViewModel == null) { return; }
            if (!BrowseState.EnableBrowseMessagePopup) { return; }

            IRentalShoppingCart rentalShoppingCart = BaseViewController.RentalShoppingCartService?.CurrentRentalShoppingCart;
            
            // The popup proceeds if it was requested and the user is on page 2 or later, or if it
            // is already showing so a re-render keeps it. For example, a request on page 1 returns
            // here, and the same request on page 2 continues.
            if ((!BrowseState.ShowBrowseMessagePopup || BrowseState.PageNumber < 2) && !BrowseState.ShowingBrowseMessagePopup)
            {
                return;
            }

            // Only show the popup while the shopping cart is empty.
            if (rentalShoppingCart == null || rentalShoppingCart.Count > 0) { return; }

            // Only a fresh request logs the view event. Re-renders of an already showing popup
            // arrive with ShowBrowseMessagePopup false.
            if (BrowseState.ShowBrowseMessagePopup)
            {
                AnalyticsService?.AddViewEvent("View", "browse_message_popup_view");
            }

            BrowseMessagePopupModel browseMessagePopupModel = new BrowseMessagePopupModel();
            browseMessagePopupModel.Text1 = Resources.browse_message_popup_text1;
            browseMessagePopupModel.Text2 = Resources.browse_message_popup_text2;
            browseMessagePopupModel.InfoButtonText = Resources.browse_message_popup_text3;
            browseMessagePopupModel.OnBrowseMessagePopupInfoClicked += new Action(() => { OnBrowseMessagePopupInfoClicked(); });
            browseMessagePopupModel.OnBrowseMessagePopupCloseClicked += new Action(() => { OnBrowseMessagePopupCloseClicked(); });
            browseMessagePopupModel.BrowseMessagePopupUserControlVisibility = Visibility.Visible;
            browseViewModel.BrowseMessagePopupModel = browseMessagePopupModel;

            // The timer is created only when none exists under this name. Re-renders while the
            // popup shows therefore do not restart the countdown. The duration is passed for both
            // timing arguments.
            if (TimerService?.GetTimer("browse_message_popup") == null)
            {
                TimerService?.CreateTimer("browse_message_popup", BrowseState.BrowseMessagePopupDuration, BrowseState.BrowseMessagePopupDuration, delegate
                {
                    // The timeout is logged with the duration cast to int, and then the popup is
                    // closed, which also stops and removes this timer.
                    AnalyticsService?.AddTimeoutEvent("browse_message_popup_view", (int)BrowseState.BrowseMessagePopupDuration);
                    CloseBrowseMessagePopupUserControl();
                })?.Start();
            }

            // Clearing the request and marking the popup as showing lets the next call pass the
            // page check through ShowingBrowseMessagePopup without logging another view event.
            BrowseState.ShowBrowseMessagePopup = false;
            BrowseState.ShowingBrowseMessagePopup = true;
        }

        /// <summary>
        /// Reached from the timer callback and from the close button. The timer is stopped before
        /// it is removed so the callback cannot fire again, and clearing both flags keeps the popup
        /// away until ShowBrowseMessagePopup is set again.
        /// </summary>
        private static void CloseBrowseMessagePopupUserControl()
        {
            TimerService?.GetTimer("browse_message_popup")?.Stop();
            TimerService?.RemoveTimer("browse_message_popup");
            // The view model is fetched again rather than taken from a parameter, because this
            // runs later, from a timer or a click. If no model or popup model exists, only the
            // flags are reset.
            BrowseViewModel viewModel = BaseViewController.GetViewModel<BrowseViewModel>();

            if (viewModel != null && viewModel.BrowseMessagePopupModel != null)
            {
                viewModel.BrowseMessagePopupModel.BrowseMessagePopupUserControlVisibility = Visibility.Collapsed;
            }

            BrowseState.ShowBrowseMessagePopup = false;
            BrowseState.ShowingBrowseMessagePopup = false;
        }

        /// <summary>
        /// The tooltip is visible only when redemption is allowed, the state flag is set and
        /// text-to-speech is off. When the bottom movies button is shown, the margin changes from
        /// (28,0,0,138) to (118,0,0,186).
        /// </summary>
        private static void ConfigureBrowseBraritoPlusTooltipUserControl(BrowseViewModel browseViewModel)
        {
            BrowseBraritoPlusTooltipModel browseBraritoPlusTooltipModel = new BrowseBraritoPlusTooltipModel();
            browseBraritoPlusTooltipModel.BrowseBraritoPlusTooltipUserControlVisibility = BraritoPlusFunctions.CanShowBraritoPlusRedemption && BrowseState.ShowBraritoPlusTooltip && !OrchestrationService.TTSEnabled ? Visibility.Visible : Visibility.Collapsed;
            browseBraritoPlusTooltipModel.Text = Resources.brarito_plus_tooltip_text;
            // The margin moves the tooltip higher and further right when the bottom Brarito Plus
            // movies button is shown.
            browseBraritoPlusTooltipModel.BrowseBraritoPlusTooltipUserControlMargin = ShowBottomBraritoPlusMoviesButton() ? new Thickness(118, 0, 0, 186) : new Thickness(28, 0, 0, 138);
            browseBraritoPlusTooltipModel.OnBrowseBraritoPlusTooltipUserControlClicked += new Action<BrowseBraritoPlusTooltipModel>(OnBrowseBraritoPlusTooltipUserControlClicked);

            // The input hook depends only on the state flag. It is therefore added even when the
            // tooltip is collapsed because text-to-speech is on.
            if (BrowseState.ShowBraritoPlusTooltip)
            {
                InputManager inputManager = InputManager.Current;
                if (inputManager != null)
                {
                    // The handler is kept in a static property so that
                    // ProcessInputManagerPreNotifyInput and the removal closure can test whether
                    // the hook is live. The closure captures this InputManager, so removal
                    // detaches from the same instance.
                    NotifiyInputEventHandler = ProcessInputManagerPreNotifyInput;
                    inputManager.PreNotifyInput += NotifiyInputEventHandler;
                    RemovePreNotifyInputHandler = () =>
                    {
                        if (NotifiyInputEventHandler != null)
                        {
                            inputManager.PreNotifyInput -= NotifiyInputEventHandler;
                            NotifiyInputEventHandler = null;
                        }
                    };
                }
            }

            // The model is assigned even when collapsed, so a later click can still find it and
            // hide it.
            browseViewModel.BrowseBraritoPlusTooltipModel = browseBraritoPlusTooltipModel;
        }

        /// <summary>
        /// Acts only on a preview mouse-down with the left button pressed while "browse_view" is
        /// the top view. A non-null handler means the hook is still attached, so a left click
        /// anywhere on the browse view hides the tooltip.
        /// </summary>
        private static void ProcessInputManagerPreNotifyInput(object sender, NotifyInputEventArgs e)
        {
            if (e?.StagingItem?.Input?.RoutedEvent == Mouse.PreviewMouseDownEvent)
            {
                MouseEventArgs mouseEventArgs = e?.StagingItem?.Input as MouseEventArgs;
                if (mouseEventArgs != null &&
                    mouseEventArgs.LeftButton == MouseButtonState.Pressed &&
                    OrchestrationService.PeekView() == "browse_view")
                {
                    if (NotifiyInputEventHandler != null)
                    {
                        BrowseViewModel browseViewModel = BaseViewController.GetViewModel<BrowseViewModel>();
                        if (browseViewModel?.BrowseBraritoPlusTooltipModel != null)
                        {
                            // We only get this call if the Brarito Plus tool tip is visible
                            HideBraritoPlusToolTip(browseViewModel.BrowseBraritoPlusTooltipModel);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The state flag is cleared first so the next configure pass neither shows the tooltip nor
        /// adds a new hook. The removal closure then detaches the handler and sets it to null.
        /// </summary>
        private static void HideBraritoPlusToolTip(BrowseBraritoPlusTooltipModel browseBraritoPlusTooltipModel)
        {
            BrowseState.ShowBraritoPlusTooltip = false;
            browseBraritoPlusTooltipModel.BrowseBraritoPlusTooltipUserControlVisibility = Visibility.Collapsed;
            RemovePreNotifyInputHandler?.Invoke();
        }

        /// <summary>
        /// Holds the handler while the tooltip hook is attached; null means it is detached.
        /// </summary>
        private static NotifyInputEventHandler NotifiyInputEventHandler
        {
            get;
            set;
        }

        /// <summary>
        /// Set only when a hook is added and invoked from HideBraritoPlusToolTip. It stays assigned
        /// after use, but its inner null check makes repeat calls do nothing.
        /// </summary>
        private static Action RemovePreNotifyInputHandler
        {
            get;
            set;
        }

        /// <summary>
        /// Logs the press and opens the learn-more popup. Its timeout action and continue action
        /// both navigate back the same way, and the message popup's own state is not changed here.
        /// </summary>
        private static void OnBrowseMessagePopupInfoClicked()
        {
            BaseViewController.AnalyticsService?.AddButtonPressEvent("BrowseBrowseMessagePopupInfo");
            MessagePopupViewController.ShowBrowseMessagePopupLearnMorePopup(delegate
            {
                OrchestrationService.ViewGoBackSafe("OnBrowseMessagePopupInfoClicked timeOutAction");
            }, delegate
            {
                OrchestrationService.ViewGoBackSafe("OnBrowseMessagePopupInfoClicked continueAction");
            });
        }

        /// <summary>
        /// Logs the press before closing, so the event is recorded even though closing clears the
        /// popup state.
        /// </summary>
        private static void OnBrowseMessagePopupCloseClicked()
        {
            BaseViewController.AnalyticsService?.AddButtonPressEvent("BrowseBrowseMessagePopupClose");
            BrowseViewController.CloseBrowseMessagePopupUserControl();
        }

        /// <summary>
        /// Logs and records analytics, then hides the tooltip the same way an outside click does,
        /// which also removes the input hook.
        /// </summary>
        private static void OnBrowseBraritoPlusTooltipUserControlClicked(BrowseBraritoPlusTooltipModel browseBraritoPlusTooltipModel)
        {
            Core.LogHelper.Instance.Log("Closing Brarito+ tooltip because user clicked on it.");
            BaseViewController.AnalyticsService?.AddButtonPressEvent("BrowseBraritoPlusTooltip");
            HideBraritoPlusToolTip(browseBraritoPlusTooltipModel);
        }
    }
}
