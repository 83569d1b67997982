/*
 * Drives the title details screen, a one-item-per-page carousel over the products from the current
 * browse results. ConfigureView builds a TitleDetailModel whose carousel opens on the product
 * selected in the session's browse state. It fills that page and its two neighbours with text,
 * prices, return times and an optional screen ad. Later page changes update the session's selected
 * product, fill the page beyond the new one, and move ad impression timing from the old page to
 * the new one. Button handlers on the model send rentals, purchases, email sign-ups and popups to
 * the cart and view services.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.Analytics;
using Brarito.Rental.Model.Ads;
using Brarito.Rental.Services.KioskClientService.Ads;
using Brarito.Rental.Model.Browse;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Pricing;
using Brarito.Rental.Model.Session;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Services.KioskProduct;
using Brarito.Rental.Services.Session;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.UI.Views;
using Brarito.Rental.UI.Views.Constants;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.ComponentModel.UI;
using Brarito.Rental.UI;
using Brarito.Rental.Model;
using ISpeechControl=Brarito.KioskEngine.ComponentModel.TextToSpeech.ISpeechControl;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.UI.Controls;

namespace Brarito.Rental.Services.Controllers
{
	/// <summary>
	/// All members are static, so all state lives in the session's browse state, the view's
	/// DataContext and the models built here.
	/// </summary>
	public class TitleDetailsController : BaseViewController
	{
        /// <summary>
        /// Set the DataContext before ConfigureTTS, because ConfigureTTS reads the model back from
        /// the view. InvalidateRequerySuggested makes WPF re-check CanExecute on the new model's
        /// commands. The ad impression for the opening page starts only after the model is
        /// attached. When the view cannot be found, nothing is configured.
        /// </summary>
        public static void ConfigureView()
		{
			var view = GetViewUserControl();

			if (view != null)
			{
				TitleDetailModel model = GetModel();

				view.DataContext = model;

				CommandManager.InvalidateRequerySuggested();

				ConfigureTTS();

                StartIdleTimer(false);
                StartAdImpression(model.BrowseProductControlModel);
			}
		}


		/// <summary>
		/// The background image is collapsed, and the model's button events are routed to this
		/// controller's static handlers. The carousel is built in ConfigureBrowseControl while the
		/// object initializer runs, so the whole model is ready before it is returned.
		/// </summary>
		private static TitleDetailModel GetModel()
		{
			TitleDetailModel titleDetailModel = new TitleDetailModel
			{
				BackgroundImageVisibility = Visibility.Collapsed,
				BrowseProductControlModel = ConfigureBrowseControl()
			};

			titleDetailModel.BuyButtonHit += OnBuyButtonHit;
			titleDetailModel.RentProduct += OnRentProduct;
			titleDetailModel.MoreInfoHit += OnMoreInfoHit;
			titleDetailModel.GoBackHit += OnGoBack;
			titleDetailModel.SeeFullDetails += OnSeeFullDetails;
			titleDetailModel.BraritoPlusInfo += OnBraritoPlusInfo;
			titleDetailModel.DualInStockLearnMore += OnDualInStockLearnMore;
			titleDetailModel.BackText = Resources.back_button.ToUpper();

			return titleDetailModel;
		}

		/// <summary>
		/// This only hands the model a factory for the speech control, and only when the speech
		/// service exists and is enabled. The factory passes GetModelFromView rather than the
		/// current model, so the model is read again from the view each time speech is requested.
		/// The page-change handler calls this method again after every page move.
		/// </summary>
		private static void ConfigureTTS()
		{
			ITextToSpeechService textToSpeechService = ServiceLocator.Instance.GetService<ITextToSpeechService>();

			var thisView = GetViewUserControl();

			var thisViewModel = thisView.DataContext as TitleDetailModel;

			if ((textToSpeechService != null) && (textToSpeechService.TTSEnabled) && (thisView != null))
			{
				thisViewModel.OnGetSpeechControl = new Func<ISpeechControl>(() =>
				                                                            	{
				                                                            		return
				                                                            			TitleDetailViewTextToSpeech.GetSpeechControl(
				                                                            				GetModelFromView);
				                                                            	});
			}
		}

		/// <summary>
		/// Returns null when the view is gone or its DataContext is not a TitleDetailModel.
		/// </summary>
		private static TitleDetailModel GetModelFromView()
		{
			return GetViewUserControl()?.DataContext as TitleDetailModel;
		}

		/// <summary>
		/// Gives the 1-based carousel page of the session's selected product. FindIndex returns -1
		/// on a miss, so "no match" comes out as 0, while a missing item list gives -1. For
		/// example, a match at index 2 gives page 3. In ADA mode, a rollup selection matches the
		/// item that TitleRollupUtilities treats as the rollup's ADA default title. Otherwise items
		/// match by reference equality with the selected product.
		/// </summary>
		private static int GetPageNumber(BrowseControlModel browseControlModel)
		{
			int pageNumber = -1;

			IKioskProduct selectedProduct = Session.Session.Instance.BrowseState.BrowseSelectionSelectedProduct;
			if (browseControlModel?.BrowseItems != null)
			{
				pageNumber = browseControlModel.BrowseItems.FindIndex(x => 
					IsADAMode && selectedProduct is TitleRollupProduct ? 
					TitleRollupUtilities.IsAdaDefaultTitle(x.Data as ITitleProduct, selectedProduct as TitleRollupProduct) : x.Data == selectedProduct) + 1;
			}

			return pageNumber;
		}

		/// <summary>
		/// Builds a single-row, single-column carousel with paddles over the browse items. Only the
		/// current page receives an ad and the "more like this" list at build time. Its neighbours
		/// get product text only, so a paddle press can show them at once.
		/// </summary>
		private static BrowseControlModel ConfigureBrowseControl()
		{
			// Set the UI culture first, so the resource strings used while filling pages come out
			// in the session's language.
			OrchestrationService.SetCurrentUICulture();

			var browseProductControl = new BrowseControlModel
			{
				BackgroundColor = Brushes.Transparent.Color,
				PageNumberVisibility = Visibility.Collapsed,
				ShowPaddles = true,
				ShowNoResultsMessage = false,
				BorderShadowVisibility = Visibility.Collapsed,
				ShowBorderItems = false,
				UseFullPageWidth = true,
				BrowseItemMargin = new Thickness(0, 0, 0, 0)
			};

			// The carousel's add-item event reuses the buy handler, so that button on a page acts
			// like the model's buy button.
			browseProductControl.OnAddBrowseItemModel += OnBuyButtonHit;
			browseProductControl.RowCount = 1;
			browseProductControl.ColumnCount = 1;
			// Only DisplayProductModel items become pages. A null browse list gives an empty
			// carousel rather than a null one.
			browseProductControl.BrowseItems = Session.Session.Instance.BrowseState.BrowseItemModels?.Where(x => x is DisplayProductModel).ToList() ?? new List<IBrowseItemModel>();

			IKioskProduct selectedProduct = Session.Session.Instance.BrowseState.BrowseSelectionSelectedProduct;

			// Example: when the selection is on page 3, pages 2, 3 and 4 are filled. When it is on
			// page 1, the call for page 0 is ignored by ConfigurePage's range check. When there is
			// no match, pageNumber is 0, so only page 1 is filled, without an ad.
			int pageNumber = GetPageNumber(browseProductControl);

			ConfigurePage(browseProductControl, pageNumber - 1, false, false);
			ConfigurePage(browseProductControl, pageNumber, true, true);
			ConfigurePage(browseProductControl, pageNumber + 1, false, false);

			browseProductControl.SetPageNumber(
				pageNumber,
				PageChangeSource.Other
			);

			// Pages are 1-based, so newPageNumber - 1 indexes BrowseItems. Each move records the
			// old page's impression, fills the page one step further in the direction of travel,
			// then starts timing the new page's ad.
			browseProductControl.OnPageChanged += (int prevPageNumber, int newPageNumber, PageChangeSource pageSource) =>
			{
				// Get the ad now in case the page changes and we have another browseProductControl.BrowseItems.
				IAd ad = ApplicationState.IsADAAccessible ? null : ServiceLocator.Instance.GetService<IAdService>()?.GetScreenAd(AdLocation.TitleDetail);

				// The session selection follows the carousel, so GetPageNumber, speech and OnLeave
				// all see the product now on screen.
				BrowseState.BrowseSelectionSelectedProduct = (browseProductControl.BrowseItems[newPageNumber - 1].Data as IKioskProduct);

				// Record an impression for the current browseProductControl.BrowseItems item on the previous page.
				RecordAdImpression(browseProductControl, prevPageNumber);

				// Moving from page 3 to page 4 fills page 5. Moving from page 3 to page 2 fills
				// page 1. Page 4 or page 2 was already filled as a neighbour, without an ad or
				// "more like this".
				if (newPageNumber > prevPageNumber)
				{
					// Next button was hit. Configure the next page.
					ConfigurePage(browseProductControl, newPageNumber + 1, false, false);
				}
				else
				{
					if (newPageNumber < prevPageNumber)
					{
						// Back button was hit. Configure the previous page.
						ConfigurePage(browseProductControl, newPageNumber - 1, false, false);
					}
				}
                ServiceLocator.Instance.GetService<IAnalyticsService>()?.AddButtonPressEvent((prevPageNumber < newPageNumber) ? "TitleDetailsPageNext" : "TitleDetailsPageBack");
                Session.Session.Instance.BrowseState.ProductSelectedFromCarousel = false;

                // The ad fetched at the top of this handler is applied to the new page here,
                // because neighbours were filled with loadAd false. A null ad collapses the ad
                // area.
                ConfigureTTS();
                PopulateModelAdImage(GetDisplayProductModel(browseProductControl, newPageNumber), ad);

                // Record an impression for the next browseProductControl.BrowseItems item on the new page.
                StartAdImpression(browseProductControl, newPageNumber);
			};

	        // Product analytics data is attached only when the selection is a title product.
	        if (selectedProduct is ITitleProduct)
	        {
				ServiceLocator.Instance.GetService<IAnalyticsService>()?.AddData(ProductData.ToProductData(selectedProduct as ITitleProduct));
	        }

			// The coming-soon button text is set only on the page that holds the selected product,
			// matched by reference.
			DisplayProductModel displayProductModel = browseProductControl.BrowseItems.FirstOrDefault(x => x.Data == Session.Session.Instance.BrowseState.BrowseSelectionSelectedProduct) as DisplayProductModel;
	        if (displayProductModel != null)
	        {
	            displayProductModel.ComingSoonButtonText = Resources.title_detail_coming_soon_button_text;
	        }

            // The carousel renders each page with this one user control.
            browseProductControl.BrowseControls = new List<System.Windows.Controls.Control>();
            browseProductControl.BrowseControls.Add(new TitleDetailDisplayProductWithMoreLikeThisUserControl());

			return browseProductControl;
		}

		/// <summary>
		/// Does nothing unless pageNumber is within 1..Count and the item is a DisplayProductModel.
		/// The shared browse setup runs first, then ConfigureForTitleDetail, then the title detail
		/// fields. PopulateTitleDetailProperties runs only once per model, so calling this again
		/// for an already filled page changes none of the fields it sets.
		/// </summary>
		private static void ConfigurePage(BrowseControlModel browseControlModel, int pageNumber, bool loadAd, bool loadMoreLikeThis)
		{
        	if (browseControlModel?.BrowseItems != null && pageNumber >= 1 && pageNumber <= browseControlModel.BrowseItems.Count)
			{
				var displayProductModel = browseControlModel.BrowseItems[pageNumber - 1] as DisplayProductModel;
				if (displayProductModel != null)
				{
				    BrowseViewController.ConfigureDisplayProductModel(
				        displayProductModel.Data as IKioskProduct,
				        displayProductModel,
				        false,
				        displayProductModel.DisplayProductModelConstants);
				    displayProductModel?.ConfigureForTitleDetail();

					PopulateTitleDetailProperties(displayProductModel, loadAd, loadMoreLikeThis);
				}
			}
		}

		/// <summary>
		/// Null-conditional, so it returns null when there is no session instead of throwing.
		/// </summary>
		private static IBrowseState BrowseState
		{
			get { return Session.Session.Instance?.BrowseState; }
		}

		#region Event Handlers
		private static void OnGoBack()
		{
		    GoBack("go_back");
		}

		#region BuyButton Hit

		/// <summary>
		/// A product that is not a rollup makes product null, and "?? true" then sends it down the
		/// direct-add path as a purchase. An empty-case rollup also goes there. Any other rollup
		/// opens the purchase popup instead, so the customer can pick a format.
		/// </summary>
		private static void OnBuyButtonHit(IBrowseItemModel displayProductModel, object commandType)
		{
            IKioskProduct kioProduct = displayProductModel.Data as IKioskProduct;

            TitleRollupProduct product = kioProduct as TitleRollupProduct;
            if (product?.IsEmptyCase ?? true)
            {
                ITitleProduct tProduct = kioProduct as ITitleProduct;

                AnalyticsService?.AddButtonPressEvent("TitleDetailsBuy")?.AddData(
                    ProductData.ToProductData(tProduct));

                BrowseFunctions.AddProductToCart(tProduct, true);
            }
            else
            {
                AnalyticsService?.AddButtonPressEvent("TitleDetailsBuy");
                BrowseFunctions.ShowPurchasePopupView(
                    product,
                    isPurchase: true);
            }
        }
        #endregion

        /// <summary>
        /// Opens the email keyboard for a coming-soon opt-in, prefilled with any email already
        /// stored on the cart. Input is capped at 64 characters and must pass the email validator.
        /// Continue stores the email, adds this product's id to the opt-in list and unwinds to the
        /// browse view. When the cart info or view service is missing, Continue does nothing. The
        /// keyboard is shown only for title products.
        /// </summary>
        private static void OnMoreInfoHit(IBrowseItemModel model)
		{
            IRentalShoppingCartService serviceForCart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
            var cartInfo = serviceForCart?.CurrentRentalShoppingCart?.ComingSoonOptInInfo;
            AnalyticsService?.AddButtonPressEvent("TitleDetailsSeeRelatedCollection");

            ITitleProduct titleProduct = model?.Data as ITitleProduct;

            if (titleProduct != null)
            {
                OrchestrationService.ViewShow("keyboard_email_coming_soon_view", new KeyboardInfo
                {
                    MaxLength = 64,
                    KeyboardText = cartInfo?.EmailAddress,
                    CancelAction = () =>
                    {
                        ViewService?.GoBack("go back");
                    },
                    IsValidEntry = new Predicate<string>(ValidationServices.IsValidEmailAddress),
                    ContinueAction = (keyboardText) =>
                    {
                        if ((cartInfo != null) && (ViewService != null))
                        {
                            cartInfo.EmailAddress = keyboardText;
                            cartInfo.AddProduct(titleProduct.ProductId);
                            ViewService.UnwindTo("browse_view", true, $"KeyboardView: KeyboardMode.EMAIL_COMING_SOON  - NEXT button");
                        }
                    }
                });
            }
		}
        #region RentButton Hit

        /// <summary>
        /// For a rollup, the child whose TitleType matches the requested format is used.
        /// fromOosSelection is true only when the out-of-stock dialog calls back here. In that
        /// case, the rent-button analytics event is skipped and the stock check is bypassed, so the
        /// chosen format goes straight to the cart.
        /// </summary>
        public static void OnRentProduct(IBrowseItemModel displayProductModel, object commandType, TitleType titleType, bool fromOosSelection = false)
        {
            ITitleProduct selectedTitleProduct = displayProductModel?.Data as ITitleProduct;
            
            if (selectedTitleProduct != null)
			{    
                ITitleProduct kioskTitleProduct = selectedTitleProduct is TitleRollupProduct
                    ? ((TitleRollupProduct) selectedTitleProduct).KioskProducts.FirstOrDefault(x => x.TitleType == titleType)
                    : selectedTitleProduct;

			    if (!fromOosSelection)
                {
                    AnalyticsService?.AddButtonPressEvent("TitleDetailsRentButton")?.AddData(ProductData.ToProductData(kioskTitleProduct));
                }

				if ((kioskTitleProduct.InStock) || (fromOosSelection))
				{
					IRentalShoppingCart cart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>()?.CurrentRentalShoppingCart;
					// An active in-cart promo offer counts as made and not cancelled.
					bool inCartSelect = (cart != null) && (cart.InCartPromoOfferMade) && (!cart.InCartPromoOfferCancel);

                    bool isMovieOrGame = kioskTitleProduct.IsMovie || kioskTitleProduct.IsGame;
                    bool sellableAndInStock = kioskTitleProduct.IsSellableAndInStock && isMovieOrGame;
                    
                    // While such an offer is active, the multi-night flow is skipped. The product
                    // is then added as a plain rental: AddToCart with isPurchase false.
                    if ((kioskTitleProduct.HasMultiNightPrice || sellableAndInStock) && !inCartSelect)
                    {
                        BrowseFunctions.AddMultiNightPricedProductToCart(kioskTitleProduct, 
                            shownFromView: "product_detail_view");
                    }
                    else
					{
						AddToCart(kioskTitleProduct, false);
					}
				}
				else
				{
					// The dialog gets the original product, which may be a rollup, so it can list
					// the rollup's other formats.
					ShowOutOfStockOptionsDialog(displayProductModel, selectedTitleProduct, titleType, commandType);
				}
			}
		}
        
        /// <summary>
        /// With a rollup that has any in-stock format, the message names the requested format and
        /// adds one button per in-stock format except game/Blu-ray combos. Each button label has a
        /// one-day price when a pricing record exists. For example, a format priced at 2 shows its
        /// display description followed by " $2.00". A "related" button is always added last. For a
        /// rollup, selectedProduct is the child matching titleType, so the related search starts
        /// from that format.
        /// </summary>
        private static void ShowOutOfStockOptionsDialog(IBrowseItemModel displayProductModel, ITitleProduct kioskProduct, TitleType titleType, object commandType)
		{
		    bool isTitleRollupProduct = (kioskProduct is TitleRollupProduct);

            ITitleProduct selectedProduct = isTitleRollupProduct
                ? ((TitleRollupProduct)kioskProduct).KioskProducts.FirstOrDefault(x => x.TitleType == titleType)
                : kioskProduct;

            var optionSelectionDialogInfo = new OptionSelectionDialogInfo
			{
                ViewAnalyticsName = "message_popup_view",
                ViewAnalyticsContext = "OutOfStockDialog",
				HeaderText = kioskProduct.ProductName,
				CancelButtonText = Resources.cancel_button
			};

			// Cancel logs the event and leaves the dialog through GoBack, which also clears the
			// carousel-selection flag.
			optionSelectionDialogInfo.CancelCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(),
				() =>
				{
				    AnalyticsService?.AddButtonPressEvent("TitleDetailsOutofStockCancel");
					GoBack("OutOfStockDialogCancel");
				});

			optionSelectionDialogInfo.DescriptionText = Resources.out_of_stock_movie_message;
			var buttonDataList = new ObservableCollection<ButtonData>();

		    if (isTitleRollupProduct)
		    {
                if (((TitleRollupProduct)kioskProduct).KioskProducts.Any(p => p.InStock))
                {
                    optionSelectionDialogInfo.DescriptionText =
                        string.Format(Resources.out_of_stock_format_message, titleType.GetDisplayDescription());

                    // The foreach variable is new on each pass, so each button's lambda rents its
                    // own format rather than the last one in the loop.
                    foreach (ITitleProduct inStockFormat in ((TitleRollupProduct) kioskProduct).KioskProducts
                        .Where(p => p.InStock && p.TitleType != TitleType.Game_Bluray_Combo))
                    {
                        var pricingrecord =
                            ServiceLocator.Instance.GetService<IPricingService>()
                                ?.GetOneDayProductPricingRecord(inStockFormat.ProductId);

                        string formatName = inStockFormat.TitleType.GetDisplayDescription();

                        ButtonData buttonData = new ButtonData(
                                              pricingrecord != null
                                                  ? formatName + " $" + pricingrecord.InitialNight.ToString("0.00")
                                                  : formatName,
                            DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(),
                                () =>
                                {
                                    AnalyticsService?.AddButtonPressEvent("TitleDetailsOutofStockAddFormat");
                                    // Passing true re-enters OnRentProduct without the stock
                                    // check, and its own rent analytics event is not raised.
                                    OnRentProduct(displayProductModel, commandType, inStockFormat.TitleType,
                                        true);
                                }));
                        buttonDataList.Add(buttonData);
                    }
                }

            }

            var relatedProductsButtonData = new ButtonData(Resources.related_movies,
		        DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(),
		            () =>
		            {
		                AnalyticsService?.AddButtonPressEvent("TitleDetailsOutofStockRelatedMovies");
		                BrowseFunctions.ShowRelatedProductsDialog(selectedProduct);
		            }));


            buttonDataList.Add(relatedProductsButtonData);

			optionSelectionDialogInfo.ButtonData = buttonDataList;

			OrchestrationService.ViewShow(
				"option_selection_dialog_view",
				optionSelectionDialogInfo);
		}

		/// <summary>
		/// Each of the three callbacks navigates back. The "got it" callback goes back twice,
		/// leaving both the dialog and the view under it.
		/// </summary>
		private static void ShowReserveOnlineMessage()
		{
			MessagePopupViewController.ShowReserveOnlineRentDialog(
				() =>
				{
					OrchestrationService.ViewGoBackSafe("ReserveOnlineRentDialogTimeout", false);
				},
				() =>
				{
					AnalyticsService?.AddButtonPressEvent("TitleDetailsReserveOnlineRentBack");
					OrchestrationService.ViewGoBackSafe("ReserveOnlineRentDialogBack", false);
				},
				() =>
				{
					AnalyticsService?.AddButtonPressEvent("TitleDetailsReserveOnlineRentGotit");
					OrchestrationService.ViewGoBackSafe("ReserveOnlineRentDialogGotIt", false);
					OrchestrationService.ViewGoBackSafe("ReserveOnlineRentDialogGotIt", false);
				});
		}

		#endregion

		/// <summary>
		/// Anything that is not a title product reaches the cart as null.
		/// </summary>
		private static void AddToCart(IKioskProduct product, bool isPurchase)
		{
			BrowseFunctions.AddProductToCart(product as ITitleProduct, isPurchase);
		}

		/// <summary>
		/// Clears the carousel-selection flag before navigating, so the next screen does not treat
		/// the selection as coming from the carousel.
		/// </summary>
		private static void GoBack(string reason, bool popOnly = false)
		{
		    var viewService = ServiceLocator.Instance.GetService<IViewService>();
			Session.Session.Instance.BrowseState.ProductSelectedFromCarousel = false;
		    viewService.GoBack(reason, false);
		}

		/// <summary>
		/// The full-details popup is bound to the same page model, so it shows the text already
		/// filled for that page.
		/// </summary>
		public static void OnSeeFullDetails(IBrowseItemModel browseItemModel)
		{
			DisplayProductModel displayProductModel = browseItemModel as DisplayProductModel;
			if (displayProductModel != null)
			{
				OrchestrationService.ViewShow("title_details_full_details_popup_view", new TitleDetailsFullDetailsPopupViewInfo
				{
					DisplayProductModel = displayProductModel
				});
			}
		}

		public static void OnBraritoPlusInfo()
		{
            AnalyticsService?.AddButtonPressEvent("TitleDetailsBraritoPlusInfo");
			OrchestrationService.ViewShow("brarito_plus_info_popup_view");
		}

		/// <summary>
		/// Both the timeout callback and the close callback simply go back from the popup. Only
		/// close logs an analytics event.
		/// </summary>
		public static void OnDualInStockLearnMore()
		{
            AnalyticsService?.AddButtonPressEvent("TitleDetailsDualInStockLearnMore");

			MessagePopupViewController.ShowDualInStockLearnMorePopup(
				() =>
				{
					OrchestrationService.ViewGoBackSafe("DualInStockLearnMorePopupTimeout", false);
				},
				() =>
				{
					AnalyticsService?.AddButtonPressEvent("TitleDetailsDualInStockLearnMoreClose");

					OrchestrationService.ViewGoBackSafe("DualInStockLearnMorePopupClose", false);
				});
		}
		#endregion Event Handlers

		#region Private Methods

		/// <summary>
		/// The service is resolved from the locator on every read, not cached.
		/// </summary>
		private static IViewService ViewService
		{
			get { return ServiceLocator.Instance.GetService<IViewService>(); }
		}

		/// <summary>
		/// Comparing with true turns a null anywhere in the session chain into false.
		/// </summary>
		private static bool HasActiveBraritoPlusSubscription
		{
			get { return Session.Session.Instance?.PersonalizationSession?.BraritoPlusSession?.HasActiveSubscription == true; }
		}

        #region Model Initialization

        /// <summary>
        /// Fills a page model's display text once: the TitleDetailPropertiesInitialized flag is set
        /// first, so later calls for the same model return at once. This includes calls with loadAd
        /// true, so a page filled earlier as a neighbour gets its ad only through
        /// PopulateModelAdImage. Rollups produce one line per format in the price and return-time
        /// fields.
        /// </summary>
        public static void PopulateTitleDetailProperties(DisplayProductModel displayProductModel, bool loadAd, bool loadMoreLikeThis = false)
		{
            if (!displayProductModel.TitleDetailPropertiesInitialized)
            {
                displayProductModel.TitleDetailPropertiesInitialized = true;

                ITitleProduct titleProduct = (displayProductModel as BrowseItemModel)?.Data as ITitleProduct;

                RatingsProperty rating = null;
                // With no title product, rating id 0 is looked up. TryGetValue leaves rating null
                // when the id is unknown, and the rating row is then hidden.
                RatingsProperties.Properties.TryGetValue((Brarito.Rental.Model.KioskProduct.Ratings) (titleProduct?.RatingId ?? 0), out rating);
                TitleTypeProperty titleTypeProperty = null;
                string format = null;
                if (titleProduct != null)
                {
                    TitleTypeProperties.Properties.TryGetValue(titleProduct.TitleType, out titleTypeProperty);
                    format = titleTypeProperty?.GetName(Resources.ResourceManager);
                }

                string ratingLabel = string.Empty;
                string ratingDescription = string.Empty;
                Visibility ratingVisibility = Visibility.Visible;
                // Games show name and description, TV genres show the name only, and everything
                // else shows the movie rating. The NotRated code is replaced by a fixed sentence.
                // Empty-case products always hide the rating.
                if ((rating != null) && (!titleProduct.IsEmptyCase))
                {
                    if (titleProduct.TitleFamily == TitleFamily.Game)
                    {
                        ratingLabel = "ESRB Rating:";
                        ratingDescription = string.Format("{0} - {1}", rating.Name, rating.Description);
                    }
                    else if (titleProduct.Genres.Contains((long) Genres.TvShow))
                    {
                        ratingLabel = "TV Rating:";
                        ratingDescription = rating.Name;
                    }
                    else
                    {
                        ratingLabel = "MPAA Rating:";
                        ratingDescription = rating.Code == Rental.Model.KioskProduct.Ratings.NotRated.ToString()
                            ? "Not rated by the MPAA"
                            : rating.Name;
                    }
                }
                else
                {
                    ratingVisibility = Visibility.Collapsed;
                }

                IList<IPricingRecord> pricingRecords =
                    displayProductModel.DisplayProductModelConstants.PricingService?.GetProductPricingRecords(titleProduct.ProductId);
                // Multi-night pricing is offered only when the product has more than one pricing
                // record. Index 0 is the one-night record and index 1 the multi-night one.
                bool displayMultiNightPrice = pricingRecords != null && pricingRecords.Count > 1;

                IRentalShoppingCart cart = displayProductModel.DisplayProductModelConstants.RentalShoppingCartService?.CurrentRentalShoppingCart;
                bool inCartSelect = (cart != null) && (cart.InCartPromoOfferMade) && (!cart.InCartPromoOfferCancel);

                // The fee is stored in cents. For example, a default fee of 0.25 gives 25. The int
                // cast truncates any fraction of a cent. A missing cart or a disabled fee gives 0,
                // which hides the fee text.
                var serviceFee = (int)(((cart != null) && cart.ServiceFeeEnabled ? cart.DefaultServiceFee : 0.00M) * 100);

                // The return clock time comes from the session. When there is none, it falls back
                // to 21 hours after midnight, which is 9:00 PM. The date in the one-night text is
                // always the next calendar day.
                DateTime tomorrow = DateTime.Today.Add(Session.Session.Instance?.RentalReturnTime ?? TimeSpan.FromHours(21));

                displayProductModel.Description = titleProduct.ProductDescription;
                displayProductModel.Rating = rating?.Name;
                displayProductModel.Format = format;
                displayProductModel.RunningTime = titleProduct?.RunningTime;
                displayProductModel.ReleaseYear = titleProduct?.NationalStreetDate?.Year.ToString();
                displayProductModel.CCSupported = ((titleProduct != null) && (!titleProduct.IsEmptyCase) && (titleProduct?.IsMovie ?? false) && (titleProduct?.ClosedCaptioned ?? false))
                    ? Visibility.Visible
                    : Visibility.Collapsed;
                displayProductModel.Starring = string.Join(", ", titleProduct?.Starring ?? new List<string>());
                displayProductModel.StarringLabel = displayProductModel.DisplayProductModelConstants?.StarringLabel;
                displayProductModel.SeeFullDetailsText = Resources.title_details_see_full_details_text;
                displayProductModel.Genres = GetGenreText(titleProduct?.Genres);
                displayProductModel.GenresLabel = displayProductModel.DisplayProductModelConstants?.GenresLabel;
                displayProductModel.DirectedBy = string.Join(", ", titleProduct?.Directors ?? new List<string>());
                displayProductModel.OneNightPrice = GetPriceText(
                    titleProduct,
                    0,
                    displayProductModel.DisplayProductModelConstants);
                // Game/Blu-ray combo titles get no price labels, return times or return labels.
                // The same test repeats for each of those fields below.
                displayProductModel.OneNightPriceLabel = (titleProduct?.TitleType != TitleType.Game_Bluray_Combo)
                    ? displayProductModel.DisplayProductModelConstants.OneNightPriceLabel
                    : null;

                displayProductModel.MultiNightPrice = GetPriceText(
                    titleProduct,
                    1,
                    displayProductModel.DisplayProductModelConstants);
                displayProductModel.MultiNightPriceLabel = (titleProduct?.TitleType != TitleType.Game_Bluray_Combo)
                    ? displayProductModel.DisplayProductModelConstants.MultiNightPriceLabel
                    : null;

                // The multi-night price and return time are hidden during an in-cart promo offer,
                // so only the one-night offer is presented.
                displayProductModel.MultiNightPriceVisibility = displayMultiNightPrice && (!inCartSelect) && (!titleProduct.IsEmptyCase)
                    ? Visibility.Visible
                    : Visibility.Collapsed;

                displayProductModel.ServiceFeeTextVisibility = (serviceFee > 0) ? Visibility.Visible : Visibility.Collapsed;
                displayProductModel.ServiceFeeText = string.Format(Resources.service_fee_text, serviceFee);

                displayProductModel.RatingLabel = ratingLabel;
                displayProductModel.RatingDescription = ratingDescription;
                displayProductModel.RatingVisibility = ratingVisibility;

                displayProductModel.OneNightReturnTime = (titleProduct?.TitleType != TitleType.Game_Bluray_Combo)
                    ? GetReturnTimeText(titleProduct, 0,
                        displayProductModel.DisplayProductModelConstants)
                    : null;

                displayProductModel.OneNightReturnTimeWithText = (titleProduct?.TitleType != TitleType.Game_Bluray_Combo)
                    ? string.Format(Resources.title_details_return_time_text, tomorrow.ToString("h:mm tt"),
                        DateTime.Now.AddDays(1).ToShortDateString())
                    : null;

                displayProductModel.OneNightReturnTimeLabel = (titleProduct?.TitleType != TitleType.Game_Bluray_Combo)
                    ? displayProductModel.DisplayProductModelConstants.OneNightReturnTimeLabel
                    : null;

                displayProductModel.MultiNightReturnTime = (titleProduct?.TitleType != TitleType.Game_Bluray_Combo)
                    ? GetReturnTimeText(titleProduct, 1,
                        displayProductModel.DisplayProductModelConstants)
                    : null;

                displayProductModel.MultiNightReturnTimeLabel = (titleProduct?.TitleType != TitleType.Game_Bluray_Combo)
                    ? displayProductModel.DisplayProductModelConstants.MultiNightReturnTimeLabel
                    : null;

                displayProductModel.MultiNightReturnTimeVisibility = displayMultiNightPrice && (!inCartSelect) && (!titleProduct.IsEmptyCase)
                    ? Visibility.Visible
                    : Visibility.Collapsed;

                displayProductModel.DealText = GetDealText(titleProduct);

                displayProductModel.DealTextVisibility = (titleProduct.HasDeal)
                    ? Visibility.Visible
                    : Visibility.Collapsed;

                displayProductModel.RunningTimeVisibility = (titleProduct != null) && (!titleProduct.IsEmptyCase) &&
                                                            (titleProduct != null) && (titleProduct.IsMovie) &&
                                                            (!string.IsNullOrEmpty(titleProduct?.RunningTime))
                    ? Visibility.Visible
                    : Visibility.Collapsed;

                displayProductModel.ReleaseYearVisibility = ((titleProduct != null) && (!titleProduct.IsEmptyCase) &&
                                                             titleProduct.NationalStreetDate?.Year != null)
                    ? Visibility.Visible
                    : Visibility.Collapsed;

                // Rating, running time, release year and CC form one row. Each item gets a 1-unit
                // right border only when some item after it is visible. For example, with only
                // running time and CC visible, running time gets a divider and the rating's border
                // still depends on those later items.
                displayProductModel.RatingBorderThickness = (displayProductModel.RunningTimeVisibility ==
                                                             Visibility.Visible) ||
                                                            (displayProductModel.ReleaseYearVisibility ==
                                                             Visibility.Visible) ||
                                                            (displayProductModel.CCSupported == Visibility.Visible)
                    ? new Thickness(0, 0, 1, 0)
                    : new Thickness(0, 0, 0, 0);
                displayProductModel.RunningTimeBorderThickness = (displayProductModel.ReleaseYearVisibility ==
                                                                  Visibility.Visible) ||
                                                                 (displayProductModel.CCSupported == Visibility.Visible)
                    ? new Thickness(0, 0, 1, 0)
                    : new Thickness(0, 0, 0, 0);
                displayProductModel.ReleaseYearBorderThickness = (displayProductModel.CCSupported == Visibility.Visible)
                    ? new Thickness(0, 0, 1, 0)
                    : new Thickness(0, 0, 0, 0);

                displayProductModel.BraritoPlusInfoText = Resources.brarito_plus_info_button_text;
                // The standard subscription info button and its ADA counterpart are mutually
                // exclusive, because one needs ADA mode off and the other needs it on. Both also
                // need the feature enabled, an active subscription and an eligible title.
                displayProductModel.BraritoPlusInfoVisibility = (!ApplicationState.IsADAAccessible) &&
                                                               displayProductModel.DisplayProductModelConstants
                                                                   .EnableBraritoPlus && HasActiveBraritoPlusSubscription &&
                                                               (titleProduct?.IsBraritoPlusEligible ?? false)
                    ? Visibility.Visible
                    : Visibility.Collapsed;
                displayProductModel.BraritoPlusInfoADAVisibility = ApplicationState.IsADAAccessible &&
                                                                  displayProductModel.DisplayProductModelConstants
                                                                      .EnableBraritoPlus &&
                                                                  HasActiveBraritoPlusSubscription &&
                                                                  (titleProduct?.IsBraritoPlusEligible ?? false)
                    ? Visibility.Visible
                    : Visibility.Collapsed;
                // The ADA info row takes 38 units of height when shown and collapses to 0
                // otherwise.
                displayProductModel.BraritoPlusInfoADAGridHeight =
                    (displayProductModel.BraritoPlusInfoADAVisibility == Visibility.Visible) ? 38 : 0;

                displayProductModel.MoreLikeThisText = Resources.title_details_more_like_this_text;
                // This MainHeight is overwritten by PopulateModelAdImage further down, which sets
                // 530 or 628 depending on whether an ad is present.
                displayProductModel.MainHeight = displayProductModel.DisplayProductModelConstants.MainHeight;
                displayProductModel.NotEmptyCaseVisibility =
                    ((titleProduct != null) && (titleProduct.IsEmptyCase))
                        ? Visibility.Collapsed
                        : Visibility.Visible;

                displayProductModel.BuyText = displayProductModel.DisplayProductModelConstants.BuyText;
                displayProductModel.BuyButtonBuyTextStyle =
                    displayProductModel.DisplayProductModelConstants.FontMontserrat16Style;
                displayProductModel.BuyButtonBuyPriceTextStyle =
                    displayProductModel.DisplayProductModelConstants.FontMontserrat20Style;
                displayProductModel.BuyPriceText = GetBuyPriceText(titleProduct);

                displayProductModel.StarringVisibility = ((titleProduct != null) && (titleProduct.IsMovie) &&
                                                          (titleProduct != null) && !titleProduct.IsEmptyCase)
                    ? Visibility.Visible
                    : Visibility.Collapsed;

                // A release date adds its month/day after the label. Without one, the label ends
                // in a trailing space.
                displayProductModel.ComingSoonLabelText =
                    displayProductModel.DisplayProductModelConstants.ComingSoonLabel + " " +
                    (titleProduct?.ReleaseDate.HasValue == true
                        ? (titleProduct?.ReleaseDate)?.ToString("MM/dd")
                        : string.Empty);

                displayProductModel.OutOfStockLine1Text =
                    displayProductModel.DisplayProductModelConstants.OutOfStockLine1Text;
                displayProductModel.OutOfStockLine2Text =
                    displayProductModel.DisplayProductModelConstants.OutOfStockLine2Text;
                displayProductModel.OutOfStockLine3Text = string.Format(
                    displayProductModel.DisplayProductModelConstants.OutOfStockLine3Text,
                    titleProduct?.IsMovie == true
                        ? displayProductModel.DisplayProductModelConstants.Movie
                        : displayProductModel.DisplayProductModelConstants.Game);
                displayProductModel.OutOfStockLine4Text =
                    displayProductModel.DisplayProductModelConstants.OutOfStockLine4Text;

                // Both kiosk labels fall back to "A" when the kiosk or its paired kiosk is
                // unknown.
                string thisKiosk = displayProductModel.DisplayProductModelConstants.KioskClientService?.Kiosk?.KioskLabel ??
                                   "A";
                string otherKiosk = displayProductModel.DisplayProductModelConstants.KioskClientService?.Kiosk?.DualKiosk?.Label ??
                                    "A";
                displayProductModel.DualInStockTextTitleDetailsOutOfStockKioskText =
                    string.Format(Resources.dual_in_stock_text_title_details_out_of_stock_kiosk_text, thisKiosk);
                displayProductModel.DualInStockTextTitleDetailsInStockKioskText =
                    string.Format(Resources.dual_in_stock_text_title_details_in_stock_kiosk_text, otherKiosk);

                // No ad is fetched in ADA mode or when loadAd is false. PopulateModelAdImage then
                // collapses the ad area and clears any impression.
                IAd titleDetailAd = (loadAd && !ApplicationState.IsADAAccessible)
                    ? ServiceLocator.Instance.GetService<IAdService>()?.GetScreenAd(AdLocation.TitleDetail)
                    : null;

                PopulateModelAdImage(displayProductModel, titleDetailAd);

                // "More like this" loads only for movie browsing, not under the most-popular sort,
                // and not in ADA mode.
                if (loadMoreLikeThis)
                {
                    if ((Session.Session.Instance.BrowseState.TitleFamily == TitleFamily.Movie) &&
                        (Session.Session.Instance.BrowseState.BrowseSelectedSort != BrowseSelectedSort.MostPopular) &&
                        (!ApplicationState.IsADAAccessible))
					{
                        PopulateModelMoreLikeThis(displayProductModel, titleProduct);
					}
				}
			}
		}

		/// <summary>
		/// With an ad, the ad strip takes 98 units and the main area 530, which together equal the
		/// 628 used when there is no ad. The description limit halves from 144 to 72. The
		/// impression object is created here but not started, so callers start and record it.
		/// </summary>
		private static void PopulateModelAdImage(DisplayProductModel displayProductModel, IAd ad)
		{
            displayProductModel.AdImage = ad?.Image;

            displayProductModel.AdHeight = (ad != null) ? 98 : 0;
            displayProductModel.MainHeight = (ad != null) ? 530 : 628;

            displayProductModel.AdImageVisibility = (ad != null) ? Visibility.Visible : Visibility.Collapsed;
            displayProductModel.AdImpression = ad != null ? new AdImpression{Ad = ad, AdLocation = AdLocation.TitleDetail} : null;
            displayProductModel.BoxArtGridWidth = (ad != null) ? 512 : 512;
            displayProductModel.DetailsGridWidth = (ad != null) ? 512 : 512;
            displayProductModel.DescriptionMaxHeight = (ad != null) ? 72 : 144;
		}

		/// <summary>
		/// At most four suggestions are kept. The section shows only with two or more. A single
		/// suggestion still fills slot 1, but the section stays hidden.
		/// </summary>
		private static void PopulateModelMoreLikeThis(DisplayProductModel displayProductModel, ITitleProduct titleProduct)
		{
			var moreLikeThis = BrowseFunctions.CreateMoreLikeThis(titleProduct, DisplayProductMoreLikeThisModel_OnMoreLikeThisSelected).Take(4).ToList();

			displayProductModel.MoreLikeThisVisibility = ((moreLikeThis != null) && (moreLikeThis.Count > 1)) ? Visibility.Visible : Visibility.Collapsed;
			displayProductModel.DisplayProductMoreLikeThis1 = ((moreLikeThis != null) && (moreLikeThis.Count > 0)) ? moreLikeThis[0] : null;
			displayProductModel.DisplayProductMoreLikeThis2 = ((moreLikeThis != null) && (moreLikeThis.Count > 1)) ? moreLikeThis[1] : null;
			displayProductModel.DisplayProductMoreLikeThis3 = ((moreLikeThis != null) && (moreLikeThis.Count > 2)) ? moreLikeThis[2] : null;
			displayProductModel.DisplayProductMoreLikeThis4 = ((moreLikeThis != null) && (moreLikeThis.Count > 3)) ? moreLikeThis[3] : null;
		}

		/// <summary>
		/// The new selection is stored before the views change, so the freshly shown title details
		/// view opens on the chosen product. Items that are not title products are ignored.
		/// </summary>
		private static void DisplayProductMoreLikeThisModel_OnMoreLikeThisSelected(IBrowseItemModel browseItemModel)
		{
			IKioskProduct kioskProduct = browseItemModel?.Data as IKioskProduct;
			if (kioskProduct != null)
			{
				if (kioskProduct is ITitleProduct)
				{
                AnalyticsService?.AddButtonPressEvent("TitleDetailsMoreLikeThis")?.AddData(
                    ProductData.ToProductData(kioskProduct as ITitleProduct));

                    Session.Session.Instance.BrowseState.BrowseSelectionSelectedProduct = kioskProduct;
					OrchestrationService.ViewGoBack("MoreLikeThis");	// Pops the current Title Details view (which will be replaced with a new Title Details view)
					OrchestrationService.ViewShow("product_detail_view");
				}
			}
		}

        /// <summary>
        /// Genre ids with no entry in GenresProperties are skipped. TryGetValue resets the shared
        /// out variable to null on a miss, so an earlier genre cannot be added twice. Example: one
        /// known and one unknown id give just the known genre's description. A null list gives an
        /// empty string.
        /// </summary>
        private static string GetGenreText(List<long> genres)
		{
			List<string> genreStrings = new List<string>();
            GenresProperty genresProperty = null;
			genres?.ForEach(x =>
			{
				GenresProperties.Properties.TryGetValue((Genres)x, out genresProperty);
				if (genresProperty != null)
				{
					genreStrings.Add(genresProperty.Description);
				}
			});

			return string.Join(", ", genreStrings);
		}

		/// <summary>
		/// pricingRecordIndex 0 is one night and 1 is multi-night. Each format that has a record at
		/// that index adds one line: the currency price, " {PriceFor} {format name}" when the
		/// format has a name, and a day count when InitialDays is more than 1. Example: 1.99 over 3
		/// days gives the price, the format part, then " {PriceFor} 3 {Night}s". Combos and formats
		/// without that record are left out.
		/// </summary>
		private static string GetPriceText(IKioskProduct kioskProduct, int pricingRecordIndex, DisplayProductModelConstants displayProductModelConstants)
		{
			List<string> priceText = new List<string>();
			List<ITitleProduct> titleProducts = kioskProduct is ITitleRollupProduct
				? ((ITitleRollupProduct)kioskProduct).KioskProducts
				: (kioskProduct is ITitleProduct ? new List<ITitleProduct> { (ITitleProduct)kioskProduct } : null);
			titleProducts?.ForEach((tp) =>
			{
				var pricingRecords = displayProductModelConstants.PricingService?.GetProductPricingRecords(tp.ProductId);
				if (tp.TitleType != TitleType.Game_Bluray_Combo)
				{
					var pricingRecord = (pricingRecords != null) && (pricingRecords.Count > pricingRecordIndex) ? pricingRecords[pricingRecordIndex] : null;
					if (pricingRecord != null)
					{
						string pricingString = (TitleTypeProperties.Properties.ContainsKey(tp.TitleType) && TitleTypeProperties.Properties[tp.TitleType].GetName(Resources.ResourceManager) != null)
												   ? string.Format(" {0} {1}", displayProductModelConstants.PriceFor, TitleTypeProperties.Properties[tp.TitleType].GetName(Resources.ResourceManager))
													   : string.Empty;
                        string days = (pricingRecord.InitialDays.GetValueOrDefault(1) > 1)
							? string.Format(" {0} {1} {2}{3}", 
							displayProductModelConstants.PriceFor,
							pricingRecord.InitialDays.GetValueOrDefault(1), 
							displayProductModelConstants.Night,
                            pricingRecord.InitialDays.GetValueOrDefault() > 1 ? "s" : string.Empty
							)
							: string.Empty;
						priceText.Add(string.Format("{0:C}{1}{2}", pricingRecord.InitialNight, pricingString, days));
					}
				}
			});
            return string.Join("\n", priceText);
		}

        /// <summary>
        /// The clock time is the session return time applied to today, while the date is now plus
        /// InitialDays (default 1). So InitialDays 3 gives the return time, the weekday and the
        /// date three days out. The format suffix is added only for multi-night text. For index 0,
        /// only the first format's line is returned, or an empty string when there is none.
        /// </summary>
        private static string GetReturnTimeText(IKioskProduct kioskProduct, int pricingRecordIndex, 
            DisplayProductModelConstants displayProductModelConstants)
		{
			List<string> returnTimeText = new List<string>();
			List<ITitleProduct> titleProducts = kioskProduct is ITitleRollupProduct
				? ((ITitleRollupProduct)kioskProduct).KioskProducts
				: (kioskProduct is ITitleProduct ? new List<ITitleProduct> { (ITitleProduct)kioskProduct } : null);
			titleProducts?.ForEach((tp) =>
			{
				if (tp.TitleType != TitleType.Game_Bluray_Combo)
				{
					var pricingRecords = displayProductModelConstants.PricingService?.GetProductPricingRecords(tp.ProductId);
					var pricingRecord = (pricingRecords != null) && (pricingRecords.Count > pricingRecordIndex) ? pricingRecords[pricingRecordIndex] : null;
					if (pricingRecord != null)
					{
						DateTime today = DateTime.Today.Add(Session.Session.Instance?.RentalReturnTime ?? TimeSpan.FromHours(21));
						DateTime returnDate = DateTime.Now.AddDays(pricingRecord.InitialDays.GetValueOrDefault(1));

						string dayOfWeek = Resources.ResourceManager.GetString(returnDate.DayOfWeek.ToString());

					    string pricingString = (pricingRecordIndex > 0) &&
					        (TitleTypeProperties.Properties.ContainsKey(tp.TitleType) &&
					            TitleTypeProperties.Properties[tp.TitleType].GetName(Resources.ResourceManager) != null)
                                ? string.Format(" {0} {1}",
                                    displayProductModelConstants.PriceFor,
                                    TitleTypeProperties.Properties[tp.TitleType].GetName(Resources.ResourceManager))
					            : string.Empty;

						returnTimeText.Add(
							string.Format("{0} {1}, {2}{3}",
							today.ToString("h:mm tt"), 
						    dayOfWeek, 
							returnDate.ToShortDateString(),
                            pricingString));
					}
				}
			});

			return (pricingRecordIndex > 0) ? string.Join("\n", returnTimeText) : ((returnTimeText.Count > 0) ? returnTimeText[0] : string.Empty);
		}

		/// <summary>
		/// Every pricing record marked as a deal adds its extra-night price and format name. The
		/// result is always passed through the flash-deal format string, even when no deals were
		/// found.
		/// </summary>
		private static string GetDealText(IKioskProduct kioskProduct)
		{
			List<string> dealText = new List<string>();
			List<ITitleProduct> titleProducts = kioskProduct is ITitleRollupProduct
				? ((ITitleRollupProduct)kioskProduct).KioskProducts
				: (kioskProduct is ITitleProduct ? new List<ITitleProduct> { (ITitleProduct)kioskProduct } : null);
			titleProducts?.ForEach(tp =>
			{
					if (tp.TitleType != TitleType.Game_Bluray_Combo)
					{
                        var pricingRecords = ServiceLocator.Instance.GetService<IPricingService>()?.GetProductPricingRecords(tp.ProductId);
                        pricingRecords?.ForEach(pr =>
						{
                            if ((pr != null) && pr.IsDeal)
							{
						        string pricingString = (TitleTypeProperties.Properties.ContainsKey(tp.TitleType) && TitleTypeProperties.Properties[tp.TitleType].GetName(Resources.ResourceManager) != null)
												   ? string.Format(" {0}", TitleTypeProperties.Properties[tp.TitleType].GetName(Resources.ResourceManager))
													   : string.Empty;
								dealText.Add(string.Format("{0:C}{1}",pr.ExtraNight, pricingString));
							}     
						});
					}
				});

			return string.Format(Resources.flash_deal_text, string.Join(", ", dealText));
		}

		/// <summary>
		/// Returns null when the product is null or its sub-platform id is missing, zero or
		/// negative.
		/// </summary>
		public static BitmapImage GetSubPlatformBitmapImage(ITitleProduct kioskProduct)
		{
			BitmapImage subPlatformImage = null;
			var subPlatformId = kioskProduct?.SubPlatformId;
			if (subPlatformId.HasValue && subPlatformId > 0)
			{
				subPlatformImage = SubPlatformImages.GetSubPlatformImage((SubPlatforms)(int)subPlatformId.Value);
			}

			return subPlatformImage;
		}

		/// <summary>
		/// Only formats that are sellable and in stock count. The lowest purchase price is shown,
		/// with a "+" when the formats' prices differ. Example: 19.99 and 24.99 give "$19.99+", and
		/// a single 14.99 gives "$14.99". None sellable gives an empty string.
		/// </summary>
		private static string GetBuyPriceText(ITitleProduct titleProduct)
		{
            List<ITitleProduct> kioskProducts = titleProduct is ITitleRollupProduct
                ? ((ITitleRollupProduct)titleProduct).KioskProducts
                : new List<ITitleProduct> { titleProduct };

			List<ITitleProduct> tempProducts = kioskProducts.Where(tp => tp.IsSellableAndInStock).ToList();

			if (tempProducts.Count == 0)
			{
				return string.Empty;
			}

			decimal price = tempProducts.Min(tp => tp.PurchasePrice);

			bool inclusive = (tempProducts.Count == 1) || tempProducts.All(tp => tp.PurchasePrice == price);

			return string.Format("${0:F2}{1}", price, (inclusive) ? "" : "+");
		}

		#endregion   // Model Initialization

		/// <summary>
		/// Leaving the view records the impression for whichever page is current, found through the
		/// session's selected product.
		/// </summary>
		public static void OnLeave(IViewFrameInstance viewFrameInstance)
		{
			// On leaving the Title Details view, record an impression for the <IBrowseItemModel> on the current page.

			var model = GetViewModel<TitleDetailModel>(viewFrameInstance.Id);
			RecordAdImpression(model?.BrowseProductControlModel);
		}

		#region Ad Impressions

		/// <summary>
		/// A null carousel records nothing.
		/// </summary>
		private static void RecordAdImpression(BrowseControlModel browseControlModel)
		{
			// Record the <IAdImpression> for the <IBrowseItemModel> on the current browseControlModel page.

			if (browseControlModel != null)
			{
				RecordAdImpression(browseControlModel, GetPageNumber(browseControlModel));
			}
		}
        
		/// <summary>
		/// Page numbers outside the carousel give a null impression, which is handed on as null.
		/// </summary>
		private static void RecordAdImpression(BrowseControlModel browseControlModel, int pageNumber)
		{
			// Record the <IAdImpression> for the <IBrowseItemModel> on a specific browseControlModel page number.

			BaseViewController.RecordAdImpression(GetDisplayProductModel(browseControlModel, pageNumber)?.AdImpression);
		}

		/// <summary>
		/// Looks up the current page from the session selection, so it must run after the selection
		/// has been set.
		/// </summary>
		private static void StartAdImpression(BrowseControlModel browseControlModel)
		{
			// Start recording the <IAdImpression> for the <IBrowseItemModel> on the current browseControlModel page.

			if (browseControlModel != null)
			{
				GetDisplayProductModel(browseControlModel, GetPageNumber(browseControlModel))?.AdImpression?.Start();
			}
		}

		private static void StartAdImpression(BrowseControlModel browseControlModel, int pageNumber)
		{
			// Start recording the <IAdImpression> for the <IBrowseItemModel> on a specific browseControlModel page number.

			GetDisplayProductModel(browseControlModel, pageNumber)?.AdImpression?.Start();
		}

		/// <summary>
		/// Pages are 1-based: page 1 is BrowseItems[0]. Pages out of range, and items that are not
		/// DisplayProductModel, give null.
		/// </summary>
		private static DisplayProductModel GetDisplayProductModel(BrowseControlModel browseControlModel, int pageNumber)
		{
			DisplayProductModel displayProductModel = null;

			if ((browseControlModel?.BrowseItems != null) && (pageNumber > 0) && (pageNumber <= browseControlModel.BrowseItems.Count))
			{
				displayProductModel = browseControlModel.BrowseItems[pageNumber - 1] as DisplayProductModel;
			}

			return displayProductModel;
		}

		#endregion  // Ad Impression

		#endregion  // Private Methods
    }
}
