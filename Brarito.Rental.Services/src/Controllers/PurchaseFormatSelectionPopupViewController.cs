/*
 * Builds and drives a kiosk popup where a customer picks a format of a title rollup to rent or
 * buy. ConfigureRentalFormatSelectionPopupView swaps the idle timer for a popup timeout and fills
 * a view model with one button per visible format, plus an optional buy button. It then sets that
 * model as the view's DataContext, which GetViewModel reads back later. The click handlers close
 * the popup and then either add the chosen product to the cart, open the purchase popup, show the
 * digital-code info popup, or show an out-of-stock dialog whose buttons reenter
 * ProcessButtonClick. LeaveRentalFormatSelectionPopupView must be called when the popup closes so
 * the named timer is removed and the idle timer restarts.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Pricing;
using Brarito.Rental.Model.ProfileService.Home.Context;
using Brarito.Rental.Model.Session;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Services.Configuration;
using Brarito.Rental.Services.KioskProduct;
using Brarito.Rental.Services.Session;
using Brarito.Rental.UI;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.Services.Controllers
{
    public class PurchaseFormatSelectionPopupViewController : BaseViewController
    {
        /// <summary>
        /// Compared with parameter.BraritoPlusBenefitId: a match allows the already-in-cart
        /// description and turns off the upgradable validation in AddFormatButtonData.
        /// </summary>
        private const int FreeUpgradeBenefitId = 2;

        public static void ConfigureRentalFormatSelectionPopupView(RentalFormatSelectionViewParameter parameter)
        {
            // The popup gets its own timeout in place of the idle timer;
            // LeaveRentalFormatSelectionPopupView reverses both steps.
            StopIdleTimer();
            CreateAndStartTimer();

            var pricingService = ServiceLocator.Instance.GetService<IPricingService>();
            var popupViewUserControl = GetViewUserControl();
            if (popupViewUserControl != null)
            {
                // A model already bound to the view is reused, so the previous contents stay until
                // they are overwritten below.
                var viewModel = GetViewModel();
                if (viewModel == null)
                    viewModel = new FormatSelectionPopupViewModel();

                viewModel.CancelButtonText = Resources.cancel_button.ToUpper();
                viewModel.OnCancelButtonClicked = () => ProcessCancelButtonClick(parameter?.CancelAction);

                // Without a parameter or rollup product, only the cancel text and handler are set
                // and DataContext is not reassigned.
                if (parameter == null || parameter.RollupProduct == null) return;

                TitleRollupProduct titleRollupProduct = parameter.RollupProduct;
                var isPurchase = parameter.IsPurchase;
                // The == true comparison turns a missing cart service or cart, which yields null,
                // into false.
                var hasOwnedUpgradableFormat = parameter.BraritoPlusBenefitId == FreeUpgradeBenefitId &&
                                               ServiceLocator
                                                   .Instance.GetService<IRentalShoppingCartService>()?
                                                   .CurrentRentalShoppingCart?
                                                   .HasAnyTitleRollupTitle(parameter.RollupProduct) ==
                                               true;
                viewModel.HeaderText = titleRollupProduct.LongName;
                // Purchase mode takes precedence, so the already-in-cart message only appears for
                // rentals.
                if (isPurchase)
                {
                    viewModel.DescriptionText = Resources.purchase_format_dialog_description;
                }
                else if (hasOwnedUpgradableFormat)
                {
                    viewModel.DescriptionText =
                        string.Format(Resources.brarito_plus_already_in_cart_message, parameter?.RollupProduct?.ProductName);
                }
                else
                {
                    viewModel.DescriptionText = Resources.rental_format_dialog_description;
                }

                // The discount sentence is appended to whichever description was chosen above.
                if (parameter.DiscountedPriceCalc != null)
                {
                    viewModel.DescriptionText = $"{viewModel.DescriptionText} {Resources.purchase_format_dialog_discount_message}";
                }

                viewModel.DigitalCodeInfoText = Resources.title_rollup_format_digital_code_info;
                // The handlers capture this call's parameter values, so each click acts on the
                // product the popup was built for.
                viewModel.OnFormatButtonClicked =
                    type => ProcessButtonClick(titleRollupProduct, type, type.GetDisplayName(), isPurchase, parameter.ShowMnp, parameter.BraritoPlusBenefitId);
                viewModel.OnPurchaseButtonClicked = () => ProcessPurchaseButtonClick(titleRollupProduct);
                viewModel.OnDigitalCodeInfoButtonClicked = () => ProcessDigitalCodeInfoClicked(titleRollupProduct);

                // Digital code gets key 999 so it sorts after formats with lower enum values, and
                // the others sort by their TitleType number; OrderBy is stable, so ties keep their
                // source order.
                var selectedProductList =
                    titleRollupProduct.KioskProducts.OrderBy(p => p.TitleType == TitleType.DigitalCode ? 999 : (int) p.TitleType).ToList();
                // A reused model still holds the previous title's buttons, which would otherwise
                // pile up.
                viewModel.ButtonData.Clear();
                foreach (var kioskProduct in selectedProductList)
                {
                    AddFormatButtonData(viewModel, kioskProduct, pricingService, isPurchase, parameter.DiscountedPriceCalc,
                        parameter.BraritoPlusBenefitId, popupViewUserControl);
                }

                // The buy button needs the caller's flag, a sellable in-stock rollup and a
                // positive price.
                if (parameter.ShowPurchaseButton && titleRollupProduct.IsSellableAndInStock && titleRollupProduct.PurchasePrice > 0)
                {
                    viewModel.PurchaseButtonText = Resources.format_selection_buy_button_text;
                    viewModel.PurchaseButtonLine2Text = GetPurchaseButtonPriceText(titleRollupProduct);
                    viewModel.PurchaseButtonVisibility = Visibility.Visible;
                }
                else
                {
                    viewModel.PurchaseButtonVisibility = Visibility.Collapsed;
                }
                
                // Counts the visible buttons. For example, two formats plus the buy button make 3,
                // which gives the 900-wide layout with the buy button in line. Any other count
                // uses 750 width, and the buy button's negative top margin lifts it beside the
                // row.
                if (viewModel.ButtonData.Count + (viewModel.PurchaseButtonVisibility == Visibility.Visible ? 1 : 0) == 3)
                {
                    viewModel.DialogWidth = 900;
                    viewModel.PurchaseButtonMargin = new Thickness(12, 24, 12, 0);
                }
                else
                {
                    viewModel.DialogWidth = 750;
                    viewModel.PurchaseButtonMargin = new Thickness(286, -56, 12, 0);
                }
                ConfigureTTS(viewModel);
                // Assigned last, which attaches a newly created model and exposes the fully built
                // one to the bindings.
                popupViewUserControl.DataContext = viewModel;
            }
        }

        /// <summary>
        /// Adds at most one button for a format: it skips formats whose computed properties are not
        /// Visible and resolves the style name against the popup's resources.
        /// </summary>
        private static void AddFormatButtonData(FormatSelectionPopupViewModel viewModel, ITitleProduct kioskProduct, IPricingService pricingService,
            bool isPurchase, Func<decimal, decimal> discountedPriceCalc, int? braritoPlusBenefitId, FrameworkElement popupViewUserControl)
        {
            // Pricing is hidden unless the AB test version is "B", the title is a new release and
            // this is a rental.
            var hideMNPNonNewReleaseNonRRRPricing = Configuration.Configuration.Instance.OutOfStockTitleDetailsABTestVersion != "B" ||
                                               kioskProduct.TitleFamily != TitleFamily.NewRelease || isPurchase;
            // With the free-upgrade benefit, the negated flag passed below tells the utilities not
            // to run the upgradable validation.
            var skipUpgradableValidation = braritoPlusBenefitId == FreeUpgradeBenefitId;

            TitleRollupFormatButtonProperties properties =
                 TitleRollupUtilities.GetRollupFormatButtonProperties(
                    kioskProduct, isPurchase, new TitleRollupOverlayButtonTextValues(), hideMNPNonNewReleaseNonRRRPricing, discountedPriceCalc,
                    !skipUpgradableValidation, braritoPlusBenefitId);

            if (properties.Visibility != Visibility.Visible)
                return;

            // Only enabled digital-code buttons get the asterisk appended to their text.
            if (kioskProduct.TitleType == TitleType.DigitalCode && properties.IsEnabled)
            {
                properties.ButtonText += "*";
            }

            var buttonStyle = WPFFunctions.GetStyle(popupViewUserControl, properties.StyleName);
            viewModel.ButtonData.Add(new FormatButtonData(properties.ButtonText, properties.TitleType, buttonStyle, properties.ButtonTextLine2, properties.IsEnabled));
        }

        /// <summary>
        /// Returns null when the view is missing or its DataContext is not a
        /// FormatSelectionPopupViewModel.
        /// </summary>
        private static FormatSelectionPopupViewModel GetViewModel()
        {
            var popupViewUserControl = GetViewUserControl();
            return popupViewUserControl == null ? null : popupViewUserControl.DataContext as FormatSelectionPopupViewModel;
        }

        private static void ConfigureTTS(FormatSelectionPopupViewModel formatSelectionPopupViewModel)
        {
            var ttsService = ServiceLocator.Instance.GetService<ITextToSpeechService>();
            if (ttsService != null && ttsService.TTSEnabled)
            {
                // GetViewModel is passed as a delegate, so speech reads whichever model is bound
                // when it runs.
                formatSelectionPopupViewModel.OnGetSpeechControl = () => PurchaseFormatSelectionPopupViewTextToSpeech.GetSpeechControl(GetViewModel);
            }
        }
        
        /// <summary>
        /// True only when a data service exists and returns at least one new-release product of the
        /// given type; a null list counts as none.
        /// </summary>
        private static bool IsTitleTypeAvailable(TitleType titleType)
        {
            var dataService = ServiceLocator.Instance.GetService<IDataService>();

            if (dataService == null)
                return false;
            
            dataService.GetProducts(BrowseViewFilter.All, TitleFamily.NewRelease, titleType, BrowseSort.Default,
                null, null, null, null, false, null, null, out var products);

            return products != null && products.Count > 0;
        }

        private static IBrowseState BrowseState => Session.Session.Instance.BrowseState;
        
        /// <summary>
        /// Closes the popup before acting, so any cart flow or dialog opened below appears over the
        /// previous view.
        /// </summary>
        private static void ProcessButtonClick(TitleRollupProduct rollupProduct, TitleType type, string analysisText, 
            bool isPurchase, bool showMnp, int? braritoPlusBenefitId)
        {
            AnalyticsService?.AddButtonPressEvent("PurchaseFormatSelectionPopupAnalysisText", analysisText);
            OrchestrationService.ViewGoBackSafe(nameof(RentalFormatSelectionPopupViewController) + " " + analysisText);

            if (rollupProduct != null)
            {
                var kioskProduct = rollupProduct.KioskProducts.FirstOrDefault(x => x.TitleType == type);
                if (kioskProduct != null)
                {
                    // A format without its own query id inherits the rollup's id; one that already
                    // has an id keeps it.
                    kioskProduct.TivoQueryId = kioskProduct.TivoQueryId ?? rollupProduct.TivoQueryId;
                    // Purchases go ahead even when the format is out of stock; out-of-stock
                    // rentals get the options dialog instead.
                    if (kioskProduct.InStock || isPurchase)
                    {
                        var currentRentalShoppingCart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>()?.CurrentRentalShoppingCart;
                        // An offer counts as accepted only when it was made and not cancelled; an
                        // accepted offer routes the item through the normal add-to-cart path.
                        var inCartPromoOfferAccepted = currentRentalShoppingCart != null && currentRentalShoppingCart.InCartPromoOfferMade && 
                                                      !currentRentalShoppingCart.InCartPromoOfferCancel;

                        if (showMnp && (kioskProduct.HasMultiNightPrice || 
                            (kioskProduct.IsSellableAndInStock && (kioskProduct.IsMovie || kioskProduct.IsGame))) // Cases not captured in HasMultiNightPrice because MNP in cart explicltly excludes game
                            && !isPurchase && !inCartPromoOfferAccepted)                            // games.
                        {
                            BrowseFunctions.AddMultiNightPricedProductToCart(kioskProduct, "purchase_popup_view");
                        }
                        else
                        {
                            BrowseFunctions.SetBraritoPlusFreeOneNightRentalOrAddProductToCart(new AddProductToCartParameters
                            {
                                TitleProduct = kioskProduct,
                                IsPurchase = isPurchase,
                                PricingRecord = null,
                                ItemSourceType = ItemSourceType.Browse,
                                BraritoPlusBenefitId = braritoPlusBenefitId
                            });
                        }
                    }
                    else
                    {
                        ShowOutOfStockOptionsDialog(rollupProduct, type, showMnp, braritoPlusBenefitId);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the lowest sellable in-stock price, with "+" when prices differ. For example,
        /// 19.99 and 24.99 give "$19.99+", while a single 19.99 or two at 19.99 give "$19.99". It
        /// returns an empty string when no format qualifies.
        /// </summary>
        private static string GetPurchaseButtonPriceText(TitleRollupProduct rollupProduct)
        {
            var purchasableProducts = rollupProduct.KioskProducts.Where(tp => tp.IsSellableAndInStock && tp.PurchasePrice > 0).ToList();
            if (purchasableProducts.Count == 0)
            {
                return string.Empty;
            }

            var price = purchasableProducts.Min(tp => tp.PurchasePrice);
            var shouldShowPlus = !(purchasableProducts.Count == 1 || purchasableProducts.All(tp => tp.PurchasePrice == price));
            return string.Format("${0:F2}{1}", price, shouldShowPlus ? "+" : "");
        }

        private static void ProcessPurchaseButtonClick(TitleRollupProduct rollupProduct)
        {
            AnalyticsService?.AddButtonPressEvent("PurchaseFormatSelectionPopupPurchase");
            OrchestrationService.ViewGoBackSafe(nameof(RentalFormatSelectionPopupViewController) + " Purchase button");
            // The popup is closed first, and the purchase popup opens for the whole rollup.
            BrowseFunctions.ShowPurchasePopupView(rollupProduct, true, null, true);
        }
        
        /// <summary>
        /// When given a rollup, it resolves the format of the given type to use for related movies,
        /// which can be null if that type is absent. A plain product is used as is.
        /// </summary>
        private static void ShowOutOfStockOptionsDialog(ITitleProduct kioskProduct, TitleType titleType, bool showMnp, int? braritoPlusBenefitId)
        {
            bool isRollupProduct = kioskProduct is TitleRollupProduct;
            ITitleProduct selectedProduct = isRollupProduct
                ? ((TitleRollupProduct)kioskProduct).KioskProducts.FirstOrDefault(x => x.TitleType == titleType)
                : kioskProduct;
            var info = new OptionSelectionDialogInfo
            {
                ViewAnalyticsName = "message_popup_view",
                ViewAnalyticsContext = "OutOfStockDialog",
                HeaderText = kioskProduct.ProductName,
                CancelButtonText = Resources.cancel_button,
                CancelCommand = new DynamicRoutedCommand().RegisterRoutedCommand(() =>
                {
                    AnalyticsService?.AddButtonPressEvent("PurchaseFormatSelectionPopupOutOfStockCancel");
                    ServiceLocator.Instance.GetService<IViewService>()?.GoBack("OutOfStockDialogCancel");
                })
            };
            info.DescriptionText = Resources.out_of_stock_movie_message;
            ObservableCollection<ButtonData> buttonData = new ObservableCollection<ButtonData>();

            if (isRollupProduct)
            {
                // Add Format Buttons to the dialog
                if (((ITitleRollupProduct) kioskProduct).KioskProducts.Any(p => p.InStock))
                {
                    info.DescriptionText = string.Format(Resources.out_of_stock_format_message, titleType.GetDisplayDescription());
                    foreach (var inStockFormat in ((ITitleRollupProduct) kioskProduct).KioskProducts
                        .Where(p => p.InStock && p.TitleType != TitleType.DigitalCode))
                    {
                        var pricingRecord = ServiceLocator.Instance.GetService<IPricingService>()?.GetOneDayProductPricingRecord(inStockFormat.ProductId);
                        TitleRollupUtilities.TitleDetailFormatRentalButtonTextValues rentalButtonTextValues = new TitleRollupUtilities.TitleDetailFormatRentalButtonTextValues();
                        var topButtonText = inStockFormat.TitleType.GetDisplayDescription();
                        // The one-day initial-night price is appended when a pricing record
                        // exists, so a record of 2.5 adds " $2.50".
                        var buttonInfo = new ButtonData(pricingRecord is null ? topButtonText : topButtonText + " $" + pricingRecord.InitialNight.ToString("0.00"),
                            new DynamicRoutedCommand().RegisterRoutedCommand(() =>
                        {
                            AnalyticsService?.AddButtonPressEvent("PurchaseFormatSelectionPopupOutOfStockAddFormat");
                            // Reenters ProcessButtonClick as a rental; because this format is in
                            // stock, it goes to the cart instead of reopening this dialog.
                            ProcessButtonClick((TitleRollupProduct) kioskProduct, inStockFormat.TitleType, inStockFormat.TitleType.GetDisplayName(),
                                false, showMnp, braritoPlusBenefitId);
                        }) );

                        buttonData.Add(buttonInfo);
                    }    
                }
            }
            
            // Add Related Movies Button to the dialog
            buttonData.Add(new ButtonData(Resources.related_movies, new DynamicRoutedCommand().RegisterRoutedCommand(() =>
            {
                AnalyticsService?.AddButtonPressEvent("PurchaseFormatSelectionPopupOutOfStockRelatedMovies");
                BrowseFunctions.ShowRelatedProductsDialog(selectedProduct);
            })));
            info.ButtonData = buttonData;
            
            OrchestrationService.ViewShow("option_selection_dialog_view", info);
        }

        private static void ShowReserveOnlineMessage()
        {
            // Timeout and Back each go back once; Got It goes back twice so that this dialog and
            // the popup under it both close.
            MessagePopupViewController.ShowReserveOnlineRentDialog(
                () => // Called if dialog times out
                {
                    OrchestrationService.ViewGoBackSafe("ReserveOnlineRentDialogTimeout");
                },
                () => // Called if they press Back
                {
                    OrchestrationService.ViewGoBackSafe("ReserveOnlineRentDialogBack");
                    AnalyticsService?.AddButtonPressEvent("PurchaseFormatSelectionPopupReserveOnlineRentBack");
                },
                () => // Called if they press Got It
                {
                    AnalyticsService?.AddButtonPressEvent("PurchaseFormatSelectionPopupReserveOnlineRentGotit");
                    OrchestrationService.ViewGoBackSafe("ReserveOnlineRentDialogGotIt"); // Close the custom dialog
                    OrchestrationService.ViewGoBackSafe("ReserveOnlineRentDialogGotIt"); // Close main dialog
                });
        }
        
        /// <summary>
        /// Leaves the add-product flow and closes the popup before running the caller's cancel
        /// action.
        /// </summary>
        private static void ProcessCancelButtonClick(Action cancelAction)
        {
            if (Session.Session.Instance != null)
                Session.Session.Instance.IsInAddProductFlow = false;
            AnalyticsService?.AddButtonPressEvent("PurchaseFormatSelectionPopupCancel");
            OrchestrationService.ViewGoBackSafe(nameof(RentalFormatSelectionPopupViewController) + " cancel");
            cancelAction?.Invoke();
        }

        private static void ProcessDigitalCodeInfoClicked(TitleRollupProduct titleRollupProduct)
        {
            AnalyticsService?.AddButtonPressEvent("PurchaseFormatSelectionPopupDigitalCodeInformation");
            if (titleRollupProduct != null)
            {
                // Can be null when the rollup holds no digital code format, and then nothing is
                // shown.
                var product = titleRollupProduct.KioskProducts.FirstOrDefault(x => x.TitleType == TitleType.DigitalCode);
                if (product == null)
                    return;

                // The popup closes only when a digital-code format exists, and the info popup then
                // shows that format's price with two decimals.
                OrchestrationService.ViewGoBackSafe(nameof(RentalFormatSelectionPopupViewController) + " Digital code Info button");
                
                MessagePopupViewController.ShowMessagePopupViewDigitalCode($"{product.PurchasePrice:N2}", () =>
                {
                    AnalyticsService?.AddButtonPressEvent("PurchaseFormatSelectionPopupCancelWhatDigitalCode");
                    ServiceLocator.Instance.GetService<IViewService>()?.GoBackSafe("Digital Code info back button");
                }, () =>
                {
                    AnalyticsService?.AddButtonPressEvent("PurchaseFormatSelectionPopupBuyWhatDigitalCode");
                    ServiceLocator.Instance.GetService<IViewService>()?.GoBackSafe("Digital Code info buy button");
                    // Buying adds the digital-code product itself to the cart, after the info
                    // popup closes.
                    BrowseFunctions.AddProductToCart(product, true);
                }, () =>
                {
                    ServiceLocator.Instance.GetService<IViewService>()?.GoBackSafe("Digital Code info time out");
                });
            }
        }

        private static void CreateAndStartTimer()
        {
            var timerService = ServiceLocator.Instance.GetService<ITimerService>();
            // The timeout comes from the TTS-aware lookup for "medium", with 15000 ms as the
            // fallback, and is used for both timer arguments.
            var timeoutInMillseconds = OrchestrationService.TTSGetTimeout("medium", 15000);

            // The timer name must match the name in StopAndRemoveTimer, or the timer is never
            // stopped and removed.
            timerService?.CreateTimer("RentalFormatSelectionPopupViewTimer", timeoutInMillseconds, timeoutInMillseconds,
                new TimerCallback(o =>
                {
                    // On expiry it leaves the add-product flow, logs the timeout and closes the
                    // popup.
                    if (Session.Session.Instance != null)
                        Session.Session.Instance.IsInAddProductFlow = false;
                    AnalyticsService?.AddTimeoutEvent(timeoutInMillseconds);
                    OrchestrationService.ViewGoBackSafe(nameof(RentalFormatSelectionViewController) + " time out");
                }))?.Start();
        }

        /// <summary>
        /// Stops the timer before removing it; a missing service or timer is skipped through the
        /// null checks.
        /// </summary>
        private static void StopAndRemoveTimer()
        {
            var timerService = ServiceLocator.Instance.GetService<ITimerService>();
            var timer = timerService?.GetTimer("RentalFormatSelectionPopupViewTimer");
            timer?.Stop();
            timerService?.RemoveTimer("RentalFormatSelectionPopupViewTimer");
        }

        /// <summary>
        /// Counterpart to the timer swap in ConfigureRentalFormatSelectionPopupView; the idle timer
        /// starts again with argument false.
        /// </summary>
        public static void LeaveRentalFormatSelectionPopupView()
        {
            StopAndRemoveTimer();
            StartIdleTimer(false);
        }
    }
}
