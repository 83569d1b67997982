/*
 * Sets up the multi-night pricing popup and records analytics for it. The product's pricing
 * records fill a view model: the first record drives the one-night button and the second drives
 * the multi-night button. It also decides whether a purchase option is offered, then wires the
 * button events and, when enabled, text-to-speech. A named timeout timer replaces the idle timer
 * while the popup is open; leaving the view stops and removes that timer and restarts the idle
 * timer. The click handlers are static and re-read the view model from the view's DataContext.
 * Each one logs analytics and goes back a view; the rental and purchase handlers then add the
 * product to the cart.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment.InstrumentationData;
using Brarito.Rental.Model.Analytics;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Pricing;
using Brarito.Rental.Services.Interfaces;
using Brarito.Rental.Services.Session;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.UI.Views;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Brarito.Rental.Services.Controllers
{
	public class MultiNightPricingPopupViewController : BaseViewController
	{
		public static void ConfigureMultiNightPricingPopupView(MultiNightPricingPopupInfo multiNightPricingPopupInfo)
		{
			// The idle timer is paused so it cannot fire while the popup is up.
			// LeaveMultiNightPricingPopupView restarts it and disposes of this popup's own timer.
			StopIdleTimer();
			CreateAndStartTimer();

			IAnalyticsService analyticsService = ServiceLocator.Instance.GetService<IAnalyticsService>();
			// Product data is recorded before the view control is checked, so it is logged even
			// when no view is available to configure.
			analyticsService?.AddData(ProductData.ToProductData(multiNightPricingPopupInfo.TitleProduct));

			var contentControl = GetViewUserControl();
			// Without a view control nothing below runs, so no events are wired and no DataContext
			// is set.
			if (contentControl != null)
			{
				var multiNightPricingPopupViewModel = new MultiNightPricingPopupViewModel();
				multiNightPricingPopupViewModel.TitleProduct = multiNightPricingPopupInfo.TitleProduct;
				bool showBuyButton = ShowBuyButton(shownFromView: multiNightPricingPopupInfo.ShownFromView, titleProduct: multiNightPricingPopupInfo.TitleProduct);

				multiNightPricingPopupViewModel.HeaderText = multiNightPricingPopupInfo.TitleProduct.ProductName;
				multiNightPricingPopupViewModel.DescriptionText = Resources.multi_night_pricing_popup_description_text;

				// A missing pricing service yields a null list. Both flags below are then false,
				// and every rental button is collapsed.
				IList<IPricingRecord> productPricingRecords = ServiceLocator.Instance.GetService<IPricingService>()?.GetProductPricingRecords(multiNightPricingPopupInfo.TitleProduct.ProductId);
				multiNightPricingPopupViewModel.PricingRecords = productPricingRecords;
				// With two or more records, both rental buttons show. With exactly one, only the
				// one-night button shows. With none or null, neither shows.
				bool hasOneOrMoreNightPrice = productPricingRecords != null && productPricingRecords.Count > 0;
				bool hasMultiNight = productPricingRecords != null && productPricingRecords.Count > 1;
				multiNightPricingPopupViewModel.OneNightButtonVisibility = hasOneOrMoreNightPrice ? Visibility.Visible : Visibility.Collapsed;
				// A missing InitialDays is shown as 1. The second format argument is an empty
				// string here and "S" for the multi-night button.
				multiNightPricingPopupViewModel.OneNightButtonText1 = hasOneOrMoreNightPrice ? string.Format(Resources.multi_night_pricing_popup_button_text, productPricingRecords[0].InitialDays.GetValueOrDefault(1), string.Empty) : string.Empty;
				// "{0:C}" formats the price as currency in the current culture.
				multiNightPricingPopupViewModel.OneNightButtonText2 = hasOneOrMoreNightPrice ? string.Format("{0:C}", productPricingRecords[0].InitialNight) : string.Empty;
				// This analytics payload gets only the fields that apply to the buttons actually
				// shown.
				var multiNightPopupData = new MultiNightPopupData()
				{
					ProductId = multiNightPricingPopupInfo.TitleProduct.ProductId
				};
				if (hasOneOrMoreNightPrice)
				{
					multiNightPopupData.InitialNightPrice = productPricingRecords[0].InitialNight;
				}

				multiNightPricingPopupViewModel.MultiNightButtonVisibility = hasMultiNight ? Visibility.Visible : Visibility.Collapsed;
				multiNightPricingPopupViewModel.MultiNightButtonText1 = hasMultiNight ? string.Format(Resources.multi_night_pricing_popup_button_text, productPricingRecords[1].InitialDays.GetValueOrDefault(1), "S") : string.Empty;
				multiNightPricingPopupViewModel.MultiNightButtonText2 = hasMultiNight ? string.Format("{0:C}", productPricingRecords[1].InitialNight) : string.Empty;
				if (hasMultiNight)
				{
					multiNightPopupData.HasMultiNightPrice = true;
					multiNightPopupData.MultiNightPrice = productPricingRecords[1].InitialNight;
					multiNightPopupData.MultipNightInitialDays = productPricingRecords[1].InitialDays;
				}

				multiNightPricingPopupViewModel.BuyButtonVisibility = showBuyButton ? Visibility.Visible : Visibility.Collapsed;
				multiNightPricingPopupViewModel.BuyButtonText1 = showBuyButton ? Resources.multi_night_pricing_popup_buy_button_text : string.Empty;
				// Unlike the culture-based "C" prices above, this uses a literal dollar sign and
				// two decimals. For example, 14.5 becomes "$14.50".
				multiNightPricingPopupViewModel.BuyButtonText2 = showBuyButton ? $"${multiNightPricingPopupInfo.TitleProduct.PurchasePrice:F2}" : string.Empty;
				if (showBuyButton)
				{
					multiNightPopupData.ShowBuyButton = true;
					multiNightPopupData.PurchasePrice = multiNightPricingPopupInfo.TitleProduct.PurchasePrice;
				}

				analyticsService?.AddData(multiNightPopupData);

				multiNightPricingPopupViewModel.CancelButtonText = Resources.multi_night_pricing_popup_cancel_button_text.ToUpper();

				// Selection trace: with a multi-night price, record [1] is used; GetDisclaimerText
				// returns the "b" text if buying is shown, otherwise the standard text with record
				// [1]'s ExtraNight. Without a multi-night price but with buying shown, the "c"
				// text uses record [0]'s ExtraNight. Otherwise the disclaimer is empty.
				multiNightPricingPopupViewModel.DisclaimerText = !hasMultiNight & showBuyButton ? GetDisclaimerText(productPricingRecords[0], showBuyButton, hasMultiNight)
					: hasMultiNight ? GetDisclaimerText(productPricingRecords[1], showBuyButton, hasMultiNight)
					: string.Empty;

				// The handlers are static and find the model through
				// GetMultiNightPricingPopupViewModel rather than capturing this instance.
				multiNightPricingPopupViewModel.OnOneNightButtonClicked += new Action(MultiNightPricingPopupViewModel_OnOneNightButtonClicked);
				multiNightPricingPopupViewModel.OnMultiNightButtonClicked += new Action(MultiNightPricingPopupViewModel_OnMultiNightButtonClicked);
				multiNightPricingPopupViewModel.OnBuyButtonClicked += new Action(MultiNightPricingPopupViewModel_OnBuyButtonClicked);
				multiNightPricingPopupViewModel.OnCancelButtonClicked += new Action(MultiNightPricingPopupViewModel_OnCancelButtonClicked);

				ConfigureTTS(multiNightPricingPopupViewModel);

				// The DataContext is assigned last. The click handlers and the speech control
				// reach this model only through it.
				contentControl.DataContext = multiNightPricingPopupViewModel;
			}
		}

		public static void LeaveMultiNightPricingPopupView()
		{
			StopAndRemoveTimer();
			StartIdleTimer(false);
		}

		/// <summary>
		/// Returns null when there is no view control or its DataContext is not a
		/// MultiNightPricingPopupViewModel.
		/// </summary>
		private static MultiNightPricingPopupViewModel GetMultiNightPricingPopupViewModel()
		{
			var contentControl = GetViewUserControl();
			if (contentControl != null)
			{
				return contentControl.DataContext as MultiNightPricingPopupViewModel;
			}
			return null;
		}

		private static void ConfigureTTS(MultiNightPricingPopupViewModel multiNightPricingPopupViewModel)
		{
			var textToSpeechService = ServiceLocator.Instance.GetService<ITextToSpeechService>();
			// OnGetSpeechControl is set only when the service exists and TTS is enabled; otherwise
			// it is left untouched.
			if (textToSpeechService?.TTSEnabled == true)
			{
				multiNightPricingPopupViewModel.OnGetSpeechControl = () => { return MultiNightPricingPopupViewTextToSpeech.GetSpeechControl(getMultiNightPricingPopupViewModelFunction: GetMultiNightPricingPopupViewModel); };
			}
		}

		private static void CreateAndStartTimer()
		{
			ITimerService timerService = ServiceLocator.Instance.GetService<ITimerService>();
			// Due time and period are both the timeout. The callback therefore first fires after
			// one timeout and repeats at that interval until StopAndRemoveTimer removes the timer.
			var timeout = OrchestrationService.TTSGetTimeout("medium", 15000);
			timerService?.CreateTimer(
				name: "MultiNightPricingPopupViewTimer",
				period: timeout,
				dueTime: timeout,
				callback: o =>
				{
					// On timeout, the add-product flow ends the same way as on cancel before the
					// view goes back.
					if (Session.Session.Instance != null)
					{
						Session.Session.Instance.IsInAddProductFlow = false;
					}

					AnalyticsService?.AddTimeoutEvent(timeout);
					OrchestrationService.ViewGoBackSafe("MultiNightPricingPopupViewController time out", false);
				})?.Start();
		}

		private static void StopAndRemoveTimer()
		{
			ITimerService timerService = ServiceLocator.Instance.GetService<ITimerService>();
			// Stops the timer before removing it. The name must match the one used in
			// CreateAndStartTimer.
			timerService?.GetTimer("MultiNightPricingPopupViewTimer")?.Stop();
			timerService?.RemoveTimer("MultiNightPricingPopupViewTimer");
		}

		private static bool ShowBuyButton(string shownFromView, ITitleProduct titleProduct)
		{
			// All three conditions must hold. For example, an in-stock, sellable game opened from
			// "browse_view" gets the button, while the same game opened from any view outside
			// these four does not.
			var isSellableInStockMovieOrGameOnStartOrBrowseScreen = (shownFromView == "start_view" || shownFromView == "browse_view" || shownFromView == "product_detail_view" || shownFromView == "purchase_popup_view")
				&& titleProduct.IsSellableAndInStock
				&& (titleProduct.IsMovie || titleProduct.IsGame);

			return isSellableInStockMovieOrGameOnStartOrBrowseScreen;
		}

		private static string GetDisclaimerText(IPricingRecord pricingRecord, bool showBuyButton, bool hasMultiNight)
		{
			if (showBuyButton & hasMultiNight)
			{
				return $"{Resources.multi_night_pricing_popup_disclaimer_b_text}";
			}
			else if (showBuyButton && !hasMultiNight)
			{
				return string.Format(Resources.multi_night_pricing_popup_disclaimer_c_text, pricingRecord.ExtraNight);
			}
			else
			{
				return $"{string.Format(Resources.multi_night_pricing_popup_disclaimer_text, pricingRecord.ExtraNight)}";
			}
		}

		private static void MultiNightPricingPopupViewModel_OnOneNightButtonClicked()
		{
			MultiNightPricingPopupViewModel multiNightPricingPopupViewModel = GetMultiNightPricingPopupViewModel();

			// At least one record is required because record [0] is the one-night price used for
			// the analytics and the cart.
			if (multiNightPricingPopupViewModel != null && multiNightPricingPopupViewModel.TitleProduct != null && multiNightPricingPopupViewModel.PricingRecords != null && multiNightPricingPopupViewModel.PricingRecords.Count > 0)
			{
				AnalyticsService?.AddButtonPressEvent("MultiNightPopupOneNightRental")?.AddData(RentalPricingData.ToPricingData(multiNightPricingPopupViewModel.TitleProduct.ProductId, multiNightPricingPopupViewModel.PricingRecords[0]));
				// The popup is dismissed before the product is added, so the cart operation runs
				// with the previous view restored.
				OrchestrationService.ViewGoBackSafe($"MultiNightPricingPopupViewController oneNightRental", false);
				BrowseFunctions.AddProductToCart(multiNightPricingPopupViewModel.TitleProduct, false, multiNightPricingPopupViewModel.PricingRecords[0]);
			}
		}

		private static void MultiNightPricingPopupViewModel_OnMultiNightButtonClicked()
		{
			MultiNightPricingPopupViewModel multiNightPricingPopupViewModel = GetMultiNightPricingPopupViewModel();

			// At least two records are required because record [1] is the multi-night price.
			if (multiNightPricingPopupViewModel != null && multiNightPricingPopupViewModel.TitleProduct != null && multiNightPricingPopupViewModel.PricingRecords != null && multiNightPricingPopupViewModel.PricingRecords.Count > 1)
			{
				AnalyticsService?.AddButtonPressEvent("MultiNightPopupMultiNightRental")?.AddData(RentalPricingData.ToPricingData(multiNightPricingPopupViewModel.TitleProduct.ProductId, multiNightPricingPopupViewModel.PricingRecords[1]));
				OrchestrationService.ViewGoBackSafe($"MultiNightPricingPopupViewController multiNightRental", false);
				BrowseFunctions.AddProductToCart(multiNightPricingPopupViewModel.TitleProduct, false, multiNightPricingPopupViewModel.PricingRecords[1]);
			}
		}

		private static void MultiNightPricingPopupViewModel_OnBuyButtonClicked()
		{
			MultiNightPricingPopupViewModel multiNightPricingPopupViewModel = GetMultiNightPricingPopupViewModel();

			if (multiNightPricingPopupViewModel != null && multiNightPricingPopupViewModel.TitleProduct != null)
			{
				AnalyticsService?.AddButtonPressEvent("MultiNightPopupPurchase")?.AddData(PurchasePricingData.ToPricingData(multiNightPricingPopupViewModel.TitleProduct.ProductId, multiNightPricingPopupViewModel.PricingRecords[0]));
				OrchestrationService.ViewGoBackSafe($"MultiNightPricingPopupViewController buy", false);
				// The purchase path passes no pricing record, only the purchase flag.
				BrowseFunctions.AddProductToCart(multiNightPricingPopupViewModel.TitleProduct, isPurchase: true);
			}
		}

		private static void MultiNightPricingPopupViewModel_OnCancelButtonClicked()
		{
			// Cancel clears the add-product flag just as the timeout callback does, so both exits
			// leave the session in the same state.
			if (Session.Session.Instance != null)
			{
				Session.Session.Instance.IsInAddProductFlow = false;
			}

			AnalyticsService?.AddButtonPressEvent("MultiNightPopupCancel");
			OrchestrationService.ViewGoBackSafe($"MultiNightPricingPopupViewController cancel", false);
		}
	}
}
