/*
 * Fills the title watch-options popup from a display product and handles the popup's buttons.
 * ConfigureTitleDetailsWatchOptionsPopupView copies the display fields into a new view model,
 * builds a QR code image from the product's web page link, and attaches up to eight related
 * titles. It wires the view model's button events to the static handlers here and then sets it as
 * the view's DataContext. The handlers log an analytics button press and either close the popup,
 * open the full-details popup, or replace the popup with another title's detail view.
 */
using Brarito.Rental.Model.Analytics;
using Brarito.Rental.Model.Browse;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Services.Session;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Views;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Brarito.Rental.Services.Controllers
{
	public class TitleDetailsWatchOptionsPopupViewController : BaseViewController
	{
		public static void ConfigureTitleDetailsWatchOptionsPopupView(TitleDetailsWatchOptionsPopupViewParameter titleDetailsWatchOptionsPopupViewParameter)
		{
			FrameworkElement viewUserControl = GetViewUserControl();
			// Nothing is configured unless the parameter, its display product and the current view
			// are all present.
			if (titleDetailsWatchOptionsPopupViewParameter != null && titleDetailsWatchOptionsPopupViewParameter.DisplayProductModel != null && viewUserControl != null)
			{
				ITitleProduct titleProduct = titleDetailsWatchOptionsPopupViewParameter.DisplayProductModel.Data as ITitleProduct;
				// Only title products get a view model; any other Data type leaves the view's
				// DataContext unchanged.
				if (titleProduct != null)
				{
					TitleDetailsWatchOptionsPopupViewModel titleDetailsWatchOptionsPopupViewModel = new TitleDetailsWatchOptionsPopupViewModel();
					titleDetailsWatchOptionsPopupViewModel.DisplayProductModel = titleDetailsWatchOptionsPopupViewParameter.DisplayProductModel;
					titleDetailsWatchOptionsPopupViewModel.RatingBorderThickness = titleDetailsWatchOptionsPopupViewParameter.DisplayProductModel.RatingBorderThickness;
					titleDetailsWatchOptionsPopupViewModel.RatingVisibility = titleDetailsWatchOptionsPopupViewParameter.DisplayProductModel.RatingVisibility;
					titleDetailsWatchOptionsPopupViewModel.Rating = titleDetailsWatchOptionsPopupViewParameter.DisplayProductModel.Rating;
					titleDetailsWatchOptionsPopupViewModel.RunningTimeBorderThickness = titleDetailsWatchOptionsPopupViewParameter.DisplayProductModel.RunningTimeBorderThickness;
					titleDetailsWatchOptionsPopupViewModel.RunningTimeVisibility = titleDetailsWatchOptionsPopupViewParameter.DisplayProductModel.RunningTimeVisibility;
					titleDetailsWatchOptionsPopupViewModel.RunningTime = titleDetailsWatchOptionsPopupViewParameter.DisplayProductModel.RunningTime;
					titleDetailsWatchOptionsPopupViewModel.ReleaseYearBorderThickness = titleDetailsWatchOptionsPopupViewParameter.DisplayProductModel.ReleaseYearBorderThickness;
					titleDetailsWatchOptionsPopupViewModel.ReleaseYearVisibility = titleDetailsWatchOptionsPopupViewParameter.DisplayProductModel.ReleaseYearVisibility;
					titleDetailsWatchOptionsPopupViewModel.ReleaseYear = titleDetailsWatchOptionsPopupViewParameter.DisplayProductModel.ReleaseYear;
					titleDetailsWatchOptionsPopupViewModel.CCSupported = titleDetailsWatchOptionsPopupViewParameter.DisplayProductModel.CCSupported;
					titleDetailsWatchOptionsPopupViewModel.Header = titleDetailsWatchOptionsPopupViewParameter.DisplayProductModel.Header;
					titleDetailsWatchOptionsPopupViewModel.Description = titleDetailsWatchOptionsPopupViewParameter.DisplayProductModel.Description;
					titleDetailsWatchOptionsPopupViewModel.Starring = titleDetailsWatchOptionsPopupViewParameter.DisplayProductModel.Starring;
					string url = titleProduct.ProductWebPageUrl;
					// A non-empty product URL gets the campaign query appended, so "X" becomes
					// "X?icamp=qrkiosk"; an empty or null URL falls back to a fixed page that
					// already carries the same query.
					string url2 = !string.IsNullOrEmpty(url) ? (url + "?icamp=qrkiosk") : "https://www.kiosk-rentals.example/?icamp=qrkiosk";
					// The image stays null when the kiosk client service or its QR utilities are
					// not available.
					titleDetailsWatchOptionsPopupViewModel.QRCodeImage = (Brarito.Core.ServiceLocator.Instance.GetService<IKioskClientService>()?.QRCodeUtilities?.GetQRCodeImage(url2, true));
					// Each related item is built with
					// DisplayProductMoreLikeThisModel_OnMoreLikeThisSelected as its selection
					// callback, and at most eight are kept.
					List<DisplayProductMoreLikeThisModel> list = (from x in BrowseFunctions.CreateMoreLikeThis(titleProduct, DisplayProductMoreLikeThisModel_OnMoreLikeThisSelected).Take(8) select x).ToList();
					bool hasMoreLikeThis = list.Count > 0;
					// With at least one related item the border is 752 high and the section is
					// shown; with none it is 585 high and the section is collapsed.
					titleDetailsWatchOptionsPopupViewModel.BorderHeight = (hasMoreLikeThis ? 752 : 585);
					titleDetailsWatchOptionsPopupViewModel.MoreLikeThisVisibility = (hasMoreLikeThis ? Visibility.Visible : Visibility.Collapsed);
					titleDetailsWatchOptionsPopupViewModel.DisplayProductMoreLikeThisModels = list;
					titleDetailsWatchOptionsPopupViewModel.OnWatchOptionsSeeFullDetailsButtonClicked += TitleDetailsWatchOptionsPopupViewModel_OnSeeFullDetailsButtonClicked;
					titleDetailsWatchOptionsPopupViewModel.OnWatchOptionsCloseButtonClicked += TitleDetailsWatchOptionsPopupViewModel_OnCloseButtonClicked;
					// The DataContext is assigned last, once every property and event handler is
					// already in place.
					viewUserControl.DataContext = titleDetailsWatchOptionsPopupViewModel;
				}
			}
		}

		/// <summary>
		/// Runs when a related title is picked. The item's Data must be a kiosk product that is
		/// also a title product, otherwise nothing happens.
		/// </summary>
		private static void DisplayProductMoreLikeThisModel_OnMoreLikeThisSelected(IBrowseItemModel browseItemModel)
		{
			if (!(((browseItemModel != null) ? browseItemModel.Data : null) is IKioskProduct kioskProduct))
			{
				return;
			}
			if (!(kioskProduct is ITitleProduct titleProduct))
			{
				return;
			}
			BaseViewController.AnalyticsService?.AddButtonPressEvent("TitleDetailsWatchOptionsPopupMoreLikeThis", null)?.AddData(ProductData.ToProductData(titleProduct));
			// The session's selected product is what the product detail view shows, so it has to
			// be set before that view is opened.
			Session.Session.Instance.BrowseState.BrowseSelectionSelectedProduct = kioskProduct;
			// The popup is left by going back before the detail view is shown.
			OrchestrationService.ViewGoBackSafe("TitleDetailsWatchOptionsPopupViewController MoreLikeThis", false);
			OrchestrationService.ViewShow("product_detail_view");
		}

		private static void TitleDetailsWatchOptionsPopupViewModel_OnSeeFullDetailsButtonClicked()
		{
			// The display product is taken from the view model of the current view; if there is
			// none, the press is neither logged nor acted on.
			DisplayProductModel displayProductModel = BaseViewController.GetViewModel<TitleDetailsWatchOptionsPopupViewModel>()?.DisplayProductModel;
			if (displayProductModel != null)
			{
				BaseViewController.AnalyticsService?.AddButtonPressEvent("TitleDetailsWatchOptionsPopupSeeFullDetails", null);
				OrchestrationService.ViewShow("title_details_full_details_popup_view", new TitleDetailsFullDetailsPopupViewInfo
				{
					DisplayProductModel = displayProductModel
				});
			}
		}

		/// <summary>
		/// Logs the close press, then leaves the popup by going back.
		/// </summary>
		private static void TitleDetailsWatchOptionsPopupViewModel_OnCloseButtonClicked()
		{
			BaseViewController.AnalyticsService?.AddButtonPressEvent("TitleDetailsWatchOptionsPopupClose", null);
			OrchestrationService.ViewGoBackSafe("TitleDetailsWatchOptionsPopupViewController Close", false);
		}
	}
}
