/*
 * Builds and drives the recommended-titles popup, which shows a row of recommended products, a
 * loyalty-points panel and pickup and close buttons. ConfigureRecommendedTitlesPopupView replaces
 * the general idle timer with the popup's own timer and fills a view model that becomes the view
 * control's DataContext. LeaveRecommendedTitlesPopupView undoes the timer swap.
 * UnrollRecommendedTitles, GenerateRecommendedTitles and CreateBrowseItemsFromRecommendedTitles
 * turn product data into recommendation lists and display models. The event handlers read the
 * static _shownFromView set during configuration to pick analytics event names and, on cancel,
 * where to navigate.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Analytics;
using Brarito.Rental.Model.Browse;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.ImageService;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.Model.Pricing;
using Brarito.Rental.Model.Session;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Services.Configuration;
using Brarito.Rental.Services.KioskProduct;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.Services.Session;

namespace Brarito.Rental.Services.Controllers
{
	/// <summary>
	/// Every member is static, so all popup state lives in static fields and in the view control's
	/// DataContext.
	/// </summary>
	public class RecommendedTitlesPopupViewController : BaseViewController
	{
	    /// <summary>
	    /// The name the view is shown by.
	    /// </summary>
	    public const string ViewName = "recommended_titles_popup_view";

		/// <summary>
		/// Overwritten on each configure call that finds a view control and kept until the next
		/// one. The handlers compare it with "option_selection_dialog_view" to tell the
		/// related-movies case from the plain recommendations case.
		/// </summary>
		private static string _shownFromView;
		/// <summary>
		/// The timers are switched before the view control is checked, so if no control is found
		/// the popup timer still runs but no view model is assigned.
		/// </summary>
		public static void ConfigureRecommendedTitlesPopupView(RecommendedTitlesPopupInfo recommendedTitlesPopupInfo)
		{
			StopIdleTimer();
			CreateAndStartTimer();

			FrameworkElement viewUserControl = GetViewUserControl();
			if (viewUserControl != null)
			{
				_shownFromView = recommendedTitlesPopupInfo.ShownFromView;
				RecommendedTitlesPopupViewModel recommendedTitlesPopupViewModel = new RecommendedTitlesPopupViewModel();

				// A missing session, personalization session or loyalty session counts as a
				// balance of 0. The balance is cast to int, which truncates it.
				int pointsBalance = (int)(Session.Session.Instance?.PersonalizationSession?.LoyaltySession?.PointsBalance ?? 0);
				// A promo counts as active when at least one stored promo code exists, and a null
				// collection counts as none.
				bool hasActivePromo = (Session.Session.Instance?.PersonalizationSession?.StoredPromoCodes?.Count ?? 0) > 0;
				bool shouldDisplayUpdatedPerksPoints = Configuration.Configuration.Instance.KioskSession.MarketingGeneral.DisplayUpdatedPerksPoints;
				// Two sets of thresholds, chosen by configuration. With the flag off, the panel
				// needs 1 point and the bands are 1000–1499 and 1500 or more. With it on, the
				// panel needs 0 points and the bands are 1550–1999 and 2000 or more.
				int pointsRequiredForAwardPerks = shouldDisplayUpdatedPerksPoints ? 0 : 1;
				int lowerPointsRequirement = shouldDisplayUpdatedPerksPoints ? 1550 : 1000;
				int upperPointsRequirement = shouldDisplayUpdatedPerksPoints ? 2000 : 1500;

				// With the flag off, a balance of 0 and no promo hides the panel, while 1 point or
				// any promo shows it. With the flag on, any balance of 0 or more shows it.
				bool showPerksBorder = (pointsBalance >= pointsRequiredForAwardPerks || hasActivePromo) ? true : false;

				recommendedTitlesPopupViewModel.PerksInfoBorderVisibility = (showPerksBorder ? Visibility.Visible : Visibility.Collapsed);
				// When the perks panel shows, only the bottom two corners are rounded. Otherwise
				// all four are.
				recommendedTitlesPopupViewModel.RecommendationsBorderCornerRadius = (showPerksBorder ? new CornerRadius(0, 0, 16, 16) : new CornerRadius(16, 16, 16, 16));
				recommendedTitlesPopupViewModel.PerksHeadingText = Resources.recommended_titles_perks_heading_text;
				// This balance-formatted text is the default. The checks below may overwrite it,
				// so it stays only for a balance under the lower band with no promo. With the flag
				// off, 600 points keeps this message with 600 in it.
				recommendedTitlesPopupViewModel.PerksMessageText = String.Format(Resources.recommended_titles_perks_message_text_points_1_to_999_no_promo, pointsBalance);
				recommendedTitlesPopupViewModel.HowPointsWorkButtonText = Resources.recommended_titles_how_points_work_button_text;
				recommendedTitlesPopupViewModel.OnHowPointsWorkButtonClicked += new Action(RecommendedTitlesPopupViewModel_OnHowPointsWorkButtonClicked);
				recommendedTitlesPopupViewModel.HowPointsWorkButtonVisibility = Visibility.Visible;

				// The upper bound is written as upper minus one, so the band is inclusive at both
				// ends. With the flag off, 1200 points gives 1500 − 1200 = 300 in the message.
				// With the flag on, 1600 gives 2000 − 1600 = 400.
				if ((showPerksBorder && pointsBalance >= lowerPointsRequirement && pointsBalance <= upperPointsRequirement - 1) && !hasActivePromo)
				{
					recommendedTitlesPopupViewModel.PerksMessageText = String.Format(Resources.recommended_titles_perks_message_text_points_1000_to_1499_no_promo, (upperPointsRequirement - pointsBalance));
				}

				// Balances at or above the upper threshold with no promo get a fixed message with
				// no number.
				if ((showPerksBorder && pointsBalance >= upperPointsRequirement) && !hasActivePromo)
				{
					recommendedTitlesPopupViewModel.PerksMessageText = Resources.recommended_titles_perks_message_text_points_1500_no_promo;
				}

				// Below the upper threshold, an active promo replaces any points message and hides
				// the how-points-work button.
				if ((showPerksBorder && pointsBalance < upperPointsRequirement) && hasActivePromo)
				{
					recommendedTitlesPopupViewModel.PerksMessageText = Resources.recommended_titles_perks_message_text_points_0_to_1499_yes_promo;
					recommendedTitlesPopupViewModel.HowPointsWorkButtonVisibility = Visibility.Collapsed;
				}

				// At or above the upper threshold with a promo, the button keeps the visibility
				// set above.
				if ((showPerksBorder && pointsBalance >= upperPointsRequirement) && hasActivePromo)
				{
					recommendedTitlesPopupViewModel.PerksMessageText = Resources.recommended_titles_perks_message_text_points_1500_yes_promo;
				}

				// Only an exact match on the option selection dialog view name switches to the
				// related-movies header.
				recommendedTitlesPopupViewModel.HeaderText = (recommendedTitlesPopupInfo.ShownFromView == "option_selection_dialog_view" ? Resources.related_movies_popup_header : Resources.recommended_titles_popup_header);
				// This also stores the created browse items in the session's BrowseState.
				ConfigureRecommendedTitlesBrowse(recommendedTitlesPopupViewModel, recommendedTitlesPopupInfo.RecommendedTitles, recommendedTitlesPopupInfo.NumberOfTitlesToShow);

				// Looks through the whole view stack, not only the top entry. A missing service or
				// stack gives false, which leaves the pickup button visible.
				bool isShoppingCartInViewStack = ServiceLocator.Instance.GetService<IViewService>()?.Stack?.Any((IViewFrameInstance vfi) => vfi?.ViewFrame?.ViewName == "shopping_cart_view") ?? false;

				recommendedTitlesPopupViewModel.PickupButtonText = Resources.recommended_titles_pickup_button_text;
				recommendedTitlesPopupViewModel.PickupButtonVisibility = isShoppingCartInViewStack ? Visibility.Collapsed : Visibility.Visible;
				recommendedTitlesPopupViewModel.OnPickupButtonClicked += new Action(RecommendedTitlesPopupViewModel_OnPickupButtonClicked);

				recommendedTitlesPopupViewModel.CancelButtonText = Resources.close_button.ToUpper();
				recommendedTitlesPopupViewModel.OnCancelButtonClicked += new Action(RecommendedTitlesPopupViewModel_OnCancelButtonClicked);

				// A speech-control provider is attached only when a text-to-speech service exists
				// and reports itself enabled.
				ConfigureTTS(recommendedTitlesPopupViewModel);

				// Assigned last, once the model is complete. GetRecommendedTitlesPopupViewModel
				// reads the model back from here, so the add handler and the speech callback only
				// find it after this line.
				viewUserControl.DataContext = recommendedTitlesPopupViewModel;
			}
		}

		/// <summary>
		/// Reverses the timer swap in ConfigureRecommendedTitlesPopupView: first the popup timer is
		/// stopped and removed, then the general idle timer is restarted.
		/// </summary>
		public static void LeaveRecommendedTitlesPopupView()
		{
			StopAndRemoveTimer();
			StartIdleTimer(false);
		}

		/// <summary>
		/// Expands each rollup id into ids of its child title products, ordered by TitleType. Title
		/// product ids pass through unchanged. Ids of other types, and rollups that can't be found
		/// or aren't of rollup type, are dropped. Without a data service the result is empty but
		/// still carries the OfferCode.
		/// </summary>
		public static IRecommendedTitles UnrollRecommendedTitles(IRecommendedTitles recommendedTitles)
		{
			List<IRecommendedTitleId> recommendedTitleIdList = new List<IRecommendedTitleId>();
			IDataService dataService = ServiceLocator.Instance.GetService<IDataService>();

			if (dataService != null)
			{
				foreach (IRecommendedTitleId recommendedTitleId in recommendedTitles)
				{
					if (recommendedTitleId.IdType == RecommendedTitlesIdType.TitleProduct)
					{
						recommendedTitleIdList.Add(recommendedTitleId);
					}
					else if (recommendedTitleId.IdType == RecommendedTitlesIdType.TitleRollup)
					{
						IKioskProduct kioskProduct;
						dataService.GetTitleRollupProduct(recommendedTitleId.Id, out kioskProduct);

						if (kioskProduct != null)
						{
							// The type field is checked as well as the cast, so a product whose
							// KioskProductType isn't TitleRollup is skipped even if it implements
							// the interface.
							ITitleRollupProduct titleRollupProduct = (kioskProduct.KioskProductType == KioskProductType.TitleRollup ? kioskProduct as ITitleRollupProduct : null);
							if (titleRollupProduct != null)
							{
								foreach (ITitleProduct titleProduct in titleRollupProduct.KioskProducts.OrderBy((ITitleProduct p) => p.TitleType))
								{
									recommendedTitleIdList.Add(new Brarito.Rental.Model.Personalization.RecommendedTitleId
									{
										Id = titleProduct.ProductId,
										IdType = RecommendedTitlesIdType.TitleProduct
									});
								}
							}
						}
					}
				}
			}

			// Only OfferCode is set explicitly on the new collection.
			return new RecommendedTitles(recommendedTitleIdList)
			{
				OfferCode = recommendedTitles.OfferCode
			};
		}

		/// <summary>
		/// Returns null when the data service is missing, the query reports errors or no product
		/// list comes back. Otherwise every rentable, in-stock title from the query that shares a
		/// genre with the given title or carries genre id 1093 is kept.
		/// </summary>
		public static IRecommendedTitles GenerateRecommendedTitles(ITitleProduct titleProduct)
		{
			IDataService dataService = ServiceLocator.Instance.GetService<IDataService>();

			if (dataService == null)
			{
				return null;
			}

			List<IKioskProduct> receivedProducts;
			// Asks for the Top20 sort across all title families, limited to the given title's
			// TitleType.
			ErrorList errorList = dataService.GetProducts(
				BrowseViewFilter.None,
				TitleFamily.AllTitles,
				titleProduct.TitleType,
				BrowseSort.Top20,
				null,
				null,
				null,
				null,
				true,
				null,
				null,
				out receivedProducts);

			// Any reported error makes the whole result null, even if products were also returned.
			// The errors are logged first.
			if (errorList.Count > 0)
			{
				errorList.ToLogHelper();
				return null;
			}

			if (receivedProducts == null)
			{
				return null;
			}

			// Non-title products are rejected before any cast, which lets the ordering step below
			// cast every remaining item safely.
			List<IKioskProduct> products = receivedProducts.Where((IKioskProduct kp) =>
			{
				if ((kp is ITitleProduct) && ((((ITitleProduct)kp).Genres.Intersect(titleProduct.Genres)).Count() > 0 || ((ITitleProduct)kp).Genres.Contains(1093L)))
				{
					return ((ITitleProduct)kp).IsRentableAndInStock;
				}

				return false;
			}).OrderByDescending((IKioskProduct kp) => !((ITitleProduct)kp).Genres.Contains(1093L)).ToList();

			List<IRecommendedTitleId> recommendedTitleIdList = new List<IRecommendedTitleId>();

			foreach (IKioskProduct kioskProduct in products)
			{
				recommendedTitleIdList.Add(new RecommendedTitleId()
				{
					Id = ((ITitleProduct)kioskProduct).ProductId,
					IdType = RecommendedTitlesIdType.TitleProduct
				});
			}

			return new RecommendedTitles(recommendedTitleIdList);
		}

		/// <summary>
		/// Looks up each id as a product or rollup and keeps only those that are rentable, in stock
		/// and not an empty case. Each one is turned into a display model with format buttons. All
		/// items are built before the count limit is applied, and input order is kept.
		/// </summary>
		public static List<IBrowseItemModel> CreateBrowseItemsFromRecommendedTitles(IRecommendedTitles recommendedTitles, int numberOfTitlesToShow)
		{
			List<IBrowseItemModel> browseItemModelList = new List<IBrowseItemModel>();
			IDataService dataService = ServiceLocator.Instance.GetService<IDataService>();

			if (dataService != null)
			{
				foreach (IRecommendedTitleId recommendedTitleId in recommendedTitles)
				{
					IKioskProduct receivedProduct = null;

					if (recommendedTitleId.IdType == RecommendedTitlesIdType.TitleProduct)
					{
						dataService.GetProduct(recommendedTitleId.Id, true, out receivedProduct);
					}
					else if (recommendedTitleId.IdType == RecommendedTitlesIdType.TitleRollup)
					{
						dataService.GetTitleRollupProduct(recommendedTitleId.Id, out receivedProduct);
					}

					if (receivedProduct != null)
					{
						// Each product is classified by its KioskProductType field as well as by
						// cast. A product whose type is neither Title nor TitleRollup leaves both
						// variables null and is skipped.
						ITitleRollupProduct titleRollupProduct = (receivedProduct.KioskProductType == KioskProductType.TitleRollup ? receivedProduct as ITitleRollupProduct : null);
						ITitleProduct titleProduct = (receivedProduct.KioskProductType == KioskProductType.Title ? receivedProduct as ITitleProduct : null);

						if (((titleRollupProduct != null && titleRollupProduct.IsRentableAndInStock && !titleRollupProduct.IsEmptyCase) ||
							(titleProduct != null && titleProduct.IsRentableAndInStock && !titleProduct.IsEmptyCase)))
						{
							// Changes the fetched product object itself, stamping it with the
							// recommendation set's TivoQueryId.
							if (receivedProduct is ITitleProduct)
							{
								((ITitleProduct)receivedProduct).TivoQueryId = recommendedTitles.TivoQueryId;
							}

							DisplayProductModel browseItemModel = new DisplayProductModel()
							{
								Name = receivedProduct.ProductName,
								Data = receivedProduct,
								Image = OrchestrationService.GetProductBitmapImage(receivedProduct),
								Header = receivedProduct.ProductName,
								DisplayProductModelConstants = GetDisplayProductModelConstants(),
								AddButtonStyle = WPFFunctions.GetStyle(GetViewUserControl(),  "classic_rubine_button_style")
							};

							// Wish-list ids get the rubine flag style and the wish-list flag text.
							if (recommendedTitleId.IsWishList)
							{
								browseItemModel.FlagStyle = WPFFunctions.GetStyle(GetViewUserControl(),  "rubine_flag_style");
								browseItemModel.FlagText = Resources.flag_wish_list;
							}

							browseItemModel.ConfigureForRecommendedTitlesPopup();

							// Clears any button data present after
							// ConfigureForRecommendedTitlesPopup, so the item ends up with only
							// the format buttons added below.
							browseItemModel.ButtonData.Clear();

							// A rollup gets one format button per child title, ordered by
							// TitleType. A single title gets at most one.
							if (titleRollupProduct != null)
							{
								foreach (ITitleProduct title in titleRollupProduct.KioskProducts.OrderBy((ITitleProduct p) => p.TitleType))
								{
									AddFormatButtonData(browseItemModel, title);
								}
							}
							else
							{
								AddFormatButtonData(browseItemModel, titleProduct);
							}

							browseItemModelList.Add(browseItemModel);
						}
					}
				}
			}

			// Take keeps at most numberOfTitlesToShow items. With 6 qualifying items and a limit
			// of 4, the first four are returned, and a limit of zero or less returns an empty
			// list.
			return browseItemModelList.Take(numberOfTitlesToShow).ToList();
		}

		/// <summary>
		/// Returns null when there is no view control or when its DataContext is not this popup's
		/// view model. Callers check for null before using the result.
		/// </summary>
		private static RecommendedTitlesPopupViewModel GetRecommendedTitlesPopupViewModel()
		{
			FrameworkElement viewUserControl = GetViewUserControl();

			if (viewUserControl != null)
			{
				return viewUserControl.DataContext as RecommendedTitlesPopupViewModel;
			}

			return null;
		}

		private static void ConfigureTTS(RecommendedTitlesPopupViewModel recommendedTitlesPopupViewModel)
		{
			ITextToSpeechService textToSpeechService = ServiceLocator.Instance.GetService<ITextToSpeechService>();

			if (textToSpeechService != null && textToSpeechService.TTSEnabled)
			{
				// Passes the lookup method rather than the model, so the speech control reads
				// whatever DataContext holds at the time it runs.
				recommendedTitlesPopupViewModel.OnGetSpeechControl = () => { return RecommendedTitlesPopupViewTextToSpeech.GetSpeechControl(GetRecommendedTitlesPopupViewModel); };
			}
		}

		/// <summary>
		/// The timer name must match the one StopAndRemoveTimer uses. If it runs out, a timeout
		/// event is recorded and navigation goes back one view.
		/// </summary>
		private static void CreateAndStartTimer()
		{
			IIdleTimerService idleTimerService = ServiceLocator.Instance.GetService<IIdleTimerService>();

			// Uses the configured "long" timeout, with 40000 as the fallback value.
			int timeOut = OrchestrationService.TTSGetTimeout("long", 40000);
			IIdleTimer idleTimer = idleTimerService?.CreateIdleTimer("RecommendedTitlesPopupViewTimer");
			idleTimer?.Initialize(timeOut, () =>
			{
				AnalyticsService?.AddTimeoutEvent(timeOut);
				OrchestrationService.ViewGoBackSafe("RecommendedTitlesPopupViewController time out", false);
			});
			idleTimer?.Start();
		}

		private static void StopAndRemoveTimer()
		{
			// A missing service or timer makes both calls no-ops.
			IIdleTimerService idleTimerService = ServiceLocator.Instance.GetService<IIdleTimerService>();
			idleTimerService?.GetIdleTimer("RecommendedTitlesPopupViewTimer")?.Stop();
			idleTimerService?.RemoveIdleTimer("RecommendedTitlesPopupViewTimer");
		}

		/// <summary>
		/// Sets up a single-row, four-column grid with no page numbers, no shadow and no
		/// empty-results message.
		/// </summary>
		private static void ConfigureRecommendedTitlesBrowse(RecommendedTitlesPopupViewModel recommendedTitlesPopupViewModel, IRecommendedTitles recommendedTitles, int numberOfTitlesToShow)
		{
			BrowseControlModel browseControlModel = new BrowseControlModel();
			browseControlModel.RowCount = 1;
			browseControlModel.ColumnCount = 4;
			browseControlModel.BrowseItemMargin = new Thickness(0, 0, 0, 0);
			browseControlModel.ShowBorderItems = true;
			browseControlModel.BorderShadowVisibility = Visibility.Collapsed;
			browseControlModel.PageNumberVisibility = Visibility.Collapsed;
			browseControlModel.ShowNoResultsMessage = false;
			browseControlModel.BrowseItems = CreateBrowseItemsFromRecommendedTitles(recommendedTitles, numberOfTitlesToShow);

			Session.Session.Instance.BrowseState.BrowseItemModels = browseControlModel.BrowseItems;

			// Creates RowCount × ColumnCount × 3 controls, which here is 1 × 4 × 3 = 12, named
			// product_1 to product_12.
			for (int index = 0; index < browseControlModel.RowCount * browseControlModel.ColumnCount * 3; ++index)
			{
				browseControlModel.BrowseControls.Add((Control)new DisplayProductBrowseUserControl()
				{
					Name = string.Format("product_{0}", index + 1),
					HorizontalAlignment = HorizontalAlignment.Center,
					VerticalAlignment = VerticalAlignment.Center
				});
			}

			browseControlModel.OnBrowseItemModelSelected += new BrowseItemModelEvent(BrowseProductControl_OnBrowseItemModelSelected);
			browseControlModel.OnAddBrowseItemModel += new BrowseItemModelEvent(BrowseProductControl_OnAddBrowseItemModel);

			recommendedTitlesPopupViewModel.BrowseProductControlModel = browseControlModel;
		}

		/// <summary>
		/// Both Title and TitleRollup products go through the ITitleProduct cast. Navigation
		/// happens only if the cast succeeds. The analytics event is recorded only when the popup
		/// came from the option selection dialog, and it is recorded before the cast is checked.
		/// </summary>
		private static void BrowseProductControl_OnBrowseItemModelSelected(IBrowseItemModel browseItemModel, object parameter)
		{
			IKioskProduct kioskProduct = browseItemModel.Data as IKioskProduct;

			if (kioskProduct != null)
			{
				switch (kioskProduct.KioskProductType)
				{
					case KioskProductType.Title:
					case KioskProductType.TitleRollup:
						ITitleProduct kioskProductTitle = kioskProduct as ITitleProduct;

						if (_shownFromView == "option_selection_dialog_view")
						{
							AnalyticsService?.AddButtonPressEvent("RecommendedTitlesPopupRelatedMoviesTitleDetails")?.AddData(ProductData.ToProductData(kioskProductTitle));
						}

						if (kioskProductTitle != null)
						{
							// Stores the selected product and the current top view, then shows the
							// product detail view.
							Session.Session.Instance.BrowseState.BrowseSelectionSelectedProduct = kioskProduct;
							Session.Session.Instance.BrowseState.ProductDetailShownFromView = ServiceLocator.Instance.GetService<IViewService>()?.Peek();
							OrchestrationService.ViewShow("product_detail_view");
						}
						break;
				}
			}
		}

		/// <summary>
		/// Does nothing unless the popup's view model can still be found through the view control.
		/// </summary>
		private static void BrowseProductControl_OnAddBrowseItemModel(IBrowseItemModel browseItemModel, object parameter)
		{
			IKioskProduct kioskProduct = browseItemModel.Data as IKioskProduct;

			if (kioskProduct != null)
			{
				RecommendedTitlesPopupViewModel titlesPopupViewModel = GetRecommendedTitlesPopupViewModel();

				if (titlesPopupViewModel != null)
				{
					switch (kioskProduct.KioskProductType)
					{
						case KioskProductType.Title:
							ITitleProduct title = kioskProduct as ITitleProduct;
							if (_shownFromView == "option_selection_dialog_view")
							{
								AnalyticsService?.AddButtonPressEvent("RecommendedTitlesPopupRelatedMoviesAddTitle")?.AddData(ProductData.ToProductData(title));
							}
							else
							{
								AnalyticsService?.AddButtonPressEvent("RecommendedTitlesPopupRecommendedAddItem");
							}

							// Titles with a multi-night price go through the multi-night add path,
							// which is given this popup's view name. Other titles are added to the
							// cart directly.
							if (title.HasMultiNightPrice)
							{
								BrowseFunctions.AddMultiNightPricedProductToCart(title, "recommended_titles_popup_view");
							}
							else
							{
								BrowseFunctions.AddProductToCart(title);
							}
							break;
						// Rollups open the rental popup instead of going straight to the cart.
						// Other product types are ignored.
						default:
							if (kioskProduct.KioskProductType == KioskProductType.TitleRollup)
							{
								var titleRollup = kioskProduct as TitleRollupProduct;
								if (_shownFromView == "option_selection_dialog_view")
								{
									var titleProduct = kioskProduct as ITitleProduct;
									AnalyticsService?.AddButtonPressEvent("RecommendedTitlesPopupRelatedMoviesAddTitle")?.AddData(ProductData.ToProductData(titleProduct));
								}
								else
								{
									AnalyticsService?.AddButtonPressEvent("RecommendedTitlesPopupRecommendedAddItem");
								}

								BrowseFunctions.ShowRentalPopupView(titleRollup);
							}
							break;
					}
				}
			}
		}

		/// <summary>
		/// The analytics name depends on where the popup was shown from. The perks sign-up info
		/// popup opens in both cases.
		/// </summary>
		private static void RecommendedTitlesPopupViewModel_OnHowPointsWorkButtonClicked()
		{
			if (_shownFromView == "option_selection_dialog_view")
			{
				AnalyticsService?.AddButtonPressEvent("RecommendedTitlesPopupRelatedHowPointsWork");
			}
			else
			{
				AnalyticsService?.AddButtonPressEvent("RecommendedTitlesPopupRecommendedHowPointsWork");
			}

			OrchestrationService.ViewShow("perks_signup_info_popup_view");
		}

		/// <summary>
		/// After recording analytics, this logs out the personalization session, clears the email
		/// confirmation result and the cart's loyalty points records, and replaces the current
		/// session with a new rental session. Only then does it flag the reservation flow and run
		/// the pickup script.
		/// </summary>
		private static void RecommendedTitlesPopupViewModel_OnPickupButtonClicked()
		{
			if (_shownFromView == "option_selection_dialog_view")
			{
				AnalyticsService?.AddButtonPressEvent("RecommendedTitlesPopupRelatedPickup");
			}
			else
			{
				AnalyticsService?.AddButtonPressEvent("RecommendedTitlesPopupRecommendedPickup");
			}

			Session.Session.Instance?.PersonalizationSession?.LogOut();

			if (Session.Session.Instance != null)
			{
				Session.Session.Instance.EmailConfirmResult = null;
			}

			IRentalShoppingCartService rentalShoppingCartService = ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
			IRentalShoppingCart rentalShoppingCart = rentalShoppingCartService?.CurrentRentalShoppingCart;
			rentalShoppingCart?.ClearAllLoyaltyPointsRecords();

			ServiceLocator.Instance.GetService<IBraritoRental>()?.CloseOpenSessionAndStartNewRentalSession("recommended_titles_popup_view", true);

			if (Session.Session.Instance != null)
			{
				Session.Session.Instance.IsInReservationFlow = true;
			}

			OrchestrationService.ExecuteScript("pickup_reserved_product");
		}

		/// <summary>
		/// From the option selection dialog, closing unwinds to browse_view. In any other case it
		/// goes back one view, the same way the timeout does.
		/// </summary>
		private static void RecommendedTitlesPopupViewModel_OnCancelButtonClicked()
		{
			if (_shownFromView == "option_selection_dialog_view")
			{
				AnalyticsService?.AddButtonPressEvent("RecommendedTitlesPopupRelatedNoThanks");
				OrchestrationService.UnwindToSafe("browse_view", true, "recommended_titles_popup_view");
			}
			else
			{
				AnalyticsService?.AddButtonPressEvent("RecommendedTitlesPopupRecommendedNoThanks");
				OrchestrationService.ViewGoBackSafe("RecommendedTitlesPopupViewController cancel", false);
			}
		}

		/// <summary>
		/// Builds a new constants object on each call, from resource strings, styles found on the
		/// view control, the pricing, cart and kiosk client services and one configuration flag. It
		/// has a fixed main height of 628, no ad, and watch options and dual-stock display turned
		/// off.
		/// </summary>
		private static Brarito.Rental.UI.Models.DisplayProductModelConstants GetDisplayProductModelConstants()
		{
			DisplayProductModelConstants displayProductModelConstants = new DisplayProductModelConstants()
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
				FontMontserrat16Style = WPFFunctions.GetStyle(GetViewUserControl(),  "font_montserrat_extrabold_16"),
				FontMontserrat20Style = WPFFunctions.GetStyle(Brarito.Rental.Services.Controllers.BaseViewController.GetViewUserControl(), "font_montserrat_medium_20"),
				PriceFor = Resources.price_for,
				Night = Resources.night,
				PricingService = ServiceLocator.Instance.GetService<IPricingService>(),
				RentalShoppingCartService = BaseViewController.RentalShoppingCartService,
				IsInCartBrowse = false,
				EnableBraritoPlus = Configuration.Configuration.Instance.KioskSession.MarketingGeneral.EnableBraritoPlusRedemption,
				KioskClientService = ServiceLocator.Instance.GetService<IKioskClientService>(),
				ShowWatchOptions = false,
				ShowDualInStock = false
			};

			return displayProductModelConstants;
		}

		private static void AddFormatButtonData(DisplayProductModel browseItemModel, ITitleProduct product)
		{
			DisplayProductModelConstants displayProductModelConstants = GetDisplayProductModelConstants();
			TitleRollupFormatButtonProperties rollupFormatButtonProperties = TitleRollupUtilities.GetRollupFormatButtonProperties(product,
				false,
				displayProductModelConstants.TitleDetailFormatButtonTextValues,
				true);

			if (rollupFormatButtonProperties.Visibility == Visibility.Visible)
			{
				Brarito.Rental.UI.Models.TilteDetailRentalFormatButtonData titleDetailFormatButtonData = new Brarito.Rental.UI.Models.TilteDetailRentalFormatButtonData(
					rollupFormatButtonProperties.ButtonText,
					rollupFormatButtonProperties.TitleType,
					rollupFormatButtonProperties.ButtonTextLine2,
					rollupFormatButtonProperties.IsEnabled);

				if (!product.IsMovie)
				{
					titleDetailFormatButtonData.Line1Text = displayProductModelConstants.Add;
				}

				browseItemModel.ButtonData.Add(titleDetailFormatButtonData);
			}
		}
	}
}
