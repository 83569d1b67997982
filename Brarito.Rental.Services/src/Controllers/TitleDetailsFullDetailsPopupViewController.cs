/*
 * Fills the full-details popup for a title by copying display fields from the supplied
 * DisplayProductModel into a new popup view model. Along the way it adds a directors label, a
 * closed-caption text and an upper-cased close button text. Multi-line price and return-time
 * strings are flattened into comma-separated lists. The close event is wired to a handler that
 * records analytics and navigates back.
 */
using System;
using System.Windows;
using Brarito.Rental.UI;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.Services.Controllers
{
	/// <summary>
	/// Title details full details popup view controller.
	/// </summary>
	public class TitleDetailsFullDetailsPopupViewController : BaseViewController
	{
		/// <summary>
		/// Configures the title details full details popup view.
		/// </summary>
		/// <param name="titleDetailsFullDetailsPopupViewInfo">Title details full details popup view info.</param>
		public static void ConfigureTitleDetailsFullDetailsPopupView(TitleDetailsFullDetailsPopupViewInfo titleDetailsFullDetailsPopupViewInfo)
		{
			// When there is no view control, no model is built and no close handler is attached.
			var control = GetViewUserControl();

			if (control != null)
			{
				var model = new TitleDetailsFullDetailsPopupViewModel();

				// There are no null checks here: the info object and its DisplayProductModel must
				// both be present.
				model.Header = titleDetailsFullDetailsPopupViewInfo.DisplayProductModel.Header;
				model.Description = titleDetailsFullDetailsPopupViewInfo.DisplayProductModel.Description;
				model.StarringLabel = titleDetailsFullDetailsPopupViewInfo.DisplayProductModel.StarringLabel;
				model.Starring = titleDetailsFullDetailsPopupViewInfo.DisplayProductModel.Starring;
				model.StarringVisibility = titleDetailsFullDetailsPopupViewInfo.DisplayProductModel.StarringVisibility;
                model.DirectorsLabel = UI.Properties.Resources.title_details_directors_text;
                model.Directors = titleDetailsFullDetailsPopupViewInfo.DisplayProductModel.DirectedBy;
                // The directors row is hidden when DirectedBy is null or empty, and shown
                // otherwise.
                model.DirectorsVisibility = string.IsNullOrEmpty(titleDetailsFullDetailsPopupViewInfo.DisplayProductModel.DirectedBy) ? Visibility.Collapsed : Visibility.Visible;
				model.RatingLabel = titleDetailsFullDetailsPopupViewInfo.DisplayProductModel.RatingLabel;
				model.Rating = titleDetailsFullDetailsPopupViewInfo.DisplayProductModel.RatingDescription;
				model.RatingVisibility = titleDetailsFullDetailsPopupViewInfo.DisplayProductModel.RatingVisibility;
				model.ClosedCaptionedText = titleDetailsFullDetailsPopupViewInfo.DisplayProductModel.CCSupported == 0 ? UI.Properties.Resources.title_details_cc_text : string.Empty;
				model.OneNightPriceLabel = titleDetailsFullDetailsPopupViewInfo.DisplayProductModel.OneNightPriceLabel;
				// Line breaks become comma separators, so "$1.99\n$2.99" becomes "$1.99, $2.99".
				// The source strings must be non-null for Replace to be called.
				model.OneNightPrices = titleDetailsFullDetailsPopupViewInfo.DisplayProductModel.OneNightPrice.Replace("\n", ", ");
				model.OneNightReturnTimeLabel = titleDetailsFullDetailsPopupViewInfo.DisplayProductModel.OneNightReturnTimeLabel;
				model.OneNightReturnTimes = titleDetailsFullDetailsPopupViewInfo.DisplayProductModel.OneNightReturnTime.Replace("\n", ", ");
				model.MultiNightPriceLabel = titleDetailsFullDetailsPopupViewInfo.DisplayProductModel.MultiNightPriceLabel;
				model.MultiNightPrices = titleDetailsFullDetailsPopupViewInfo.DisplayProductModel.MultiNightPrice.Replace("\n", ", ");
				model.MultiNightPricesVisibility = titleDetailsFullDetailsPopupViewInfo.DisplayProductModel.MultiNightPriceVisibility;
				model.MultiNightReturnTimeLabel = titleDetailsFullDetailsPopupViewInfo.DisplayProductModel.MultiNightReturnTimeLabel;
				model.MultiNightReturnTimes = titleDetailsFullDetailsPopupViewInfo.DisplayProductModel.MultiNightReturnTime.Replace("\n", ", ");
				model.MultiNightReturnTimesVisibility = titleDetailsFullDetailsPopupViewInfo.DisplayProductModel.MultiNightReturnTimeVisibility;
				model.ServiceFeeMessage = titleDetailsFullDetailsPopupViewInfo.DisplayProductModel.ServiceFeeText;
				model.ServiceFeeMessageVisibility = titleDetailsFullDetailsPopupViewInfo.DisplayProductModel.ServiceFeeTextVisibility;
				model.DealMessage = titleDetailsFullDetailsPopupViewInfo.DisplayProductModel.DealText;
				model.DealMessageVisibility = titleDetailsFullDetailsPopupViewInfo.DisplayProductModel.DealTextVisibility;
				// ToUpper uses the current culture to upper-case the localized close text.
				model.CloseButtonText = UI.Properties.Resources.close_button.ToUpper();

				// The handler is static and takes no arguments, so it does not depend on which
				// model raised the event.
				model.OnFullDetailsCloseButtonClicked += TitleDetailsFullDetailsPopupViewModel_OnCloseButtonClicked;

				control.DataContext = model;
			}
		}

		/// <summary>
		/// Handles Title details full details popup view model close button clicked.
		/// </summary>
		private static void TitleDetailsFullDetailsPopupViewModel_OnCloseButtonClicked()
		{
			// Analytics are recorded before navigation. The reason string passed to ViewGoBackSafe
			// is the controller name followed by " close".
			AnalyticsService?.AddButtonPressEvent("TitleDetailsFullDetailsPopupClose", null);

			OrchestrationService.ViewGoBackSafe(nameof(TitleDetailsFullDetailsPopupViewController) + " close", false);
		}
	}
}
