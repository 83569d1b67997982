/*
 * Builds a kiosk popup that lets the customer narrow browsing to a single format.
 * ConfigureFormatFilterPopupView stops the idle timer and starts a popup timeout. It then fills a
 * view model with one button per format that has products, and binds that model to the view. A
 * format or cancel press goes through ProcessButtonClick, which logs analytics, writes the chosen
 * format into the session's browse state and navigates back. LeaveFormatFilterPopupView undoes the
 * timer changes, so it is meant to follow each configure call.
 */
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.Model.Browse;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Session;
using Brarito.Rental.Services.Session;
using Brarito.Rental.UI.Models;
using Newtonsoft.Json;
using Brarito.KioskEngine.ComponentModel.Gesture;
using Brarito.REDS.Framework.Libraries.Environment;


namespace Brarito.Rental.Services.Controllers
{
	public class FormatFilterPopupViewController: BaseViewController
	{ 

		public static void ConfigureFormatFilterPopupView()
		{
			StopIdleTimer();

			CreateAndStartTimer();

			FrameworkElement view = GetViewUserControl();
			if (view != null)
			{
				// A model already bound to the view is reused. Its ButtonData is cleared below so
				// buttons from an earlier opening are not added twice.
				FormatSelectionPopupViewModel viewModel = GetViewModel();
				if (viewModel == null)
				{
					viewModel = new FormatSelectionPopupViewModel();
				}

				viewModel.HeaderText = UI.Properties.Resources.format_filter_popup_text;
				viewModel.CancelButtonText = UI.Properties.Resources.cancel_button.ToUpper();
				viewModel.OnCancelButtonClicked = () =>
				{
					ProcessButtonClick(TitleType.Unknown, "cancel");
				};

				//Width
				int buttonCount = 0;
				viewModel.ButtonData.Clear();

				Style buttonStyle = WPFFunctions.GetStyle(view, "button_light_large_primary_style");

				// A disc-format button is added only when the data service returns at least one
				// product for that format under the All filter.
				if (IsTitleTypeAvailable(TitleType.Dvd))
				{
					viewModel.ButtonData.Add(new FormatButtonData(UI.Properties.Resources.dvd, TitleType.Dvd, buttonStyle));
					buttonCount++;
				}

				if (IsTitleTypeAvailable(TitleType.BluRay))
				{
					viewModel.ButtonData.Add(new FormatButtonData(UI.Properties.Resources.blu_ray.ToUpper(), TitleType.BluRay, buttonStyle));
					buttonCount++;
				}

				if (IsTitleTypeAvailable(TitleType.FourK))
				{
					viewModel.ButtonData.Add(new FormatButtonData(UI.Properties.Resources.four_k_uhd, TitleType.FourK, buttonStyle));
					buttonCount++;
				}

				// The digital code button depends on the NewArrivals filter instead, so it is
				// hidden when digital codes exist but none of them are new arrivals.
				if (IsDigitalCodeButtonEnabled)
				{
					viewModel.ButtonData.Add(new FormatButtonData(UI.Properties.Resources.digital_code.ToUpper(), TitleType.DigitalCode, buttonStyle));
					buttonCount++;
				}

				viewModel.OnFormatButtonClicked = (TitleType type) =>
				{
					ProcessButtonClick(type, type.GetDisplayName());
				};

				// Only exactly three buttons widens the dialog. For example, DVD, Blu-ray and 4K
				// available with no digital codes gives 3 and 900; all four formats, or just two,
				// give 750.
				if (buttonCount == 3)
				{
					viewModel.DialogWidth = 900;
				}
				else
				{
					viewModel.DialogWidth = 750;
				}

				// TTS
				ConfigureTTS(viewModel);

				// Binding last means GetViewModel, and so the speech callback, sees this model
				// from here on.
				view.DataContext = viewModel;
			}
		}

		/// <summary>
		/// The speech hook is set only when a TTS service exists and is enabled; otherwise
		/// OnGetSpeechControl is left as the model already had it.
		/// </summary>
		private static void ConfigureTTS(FormatSelectionPopupViewModel viewModel)
		{
			ITextToSpeechService tts = ServiceLocator.Instance.GetService<ITextToSpeechService>();
			if (tts != null && tts.TTSEnabled)
			{
				viewModel.OnGetSpeechControl = () =>
				{
					// GetViewModel is passed as a delegate, so the speech control reads whatever
					// model is bound when it runs.
					return FormatFilterPopupViewTextToSpeech.GetSpeechControl(GetViewModel);
				};
			}
		}

		private static FormatSelectionPopupViewModel GetViewModel()
		{
			FrameworkElement view = GetViewUserControl();
			if (view != null)
			{
				return view.DataContext as FormatSelectionPopupViewModel;
			}

			return null;
		}
    
		/// <summary>
		/// A missing data service and an empty or null product list all count as unavailable.
		/// </summary>
		private static bool IsTitleTypeAvailable(TitleType titleType)
		{
			IDataService dataService = ServiceLocator.Instance.GetService<IDataService>();
			List<IKioskProduct> products = null;
			if (dataService != null)
			{
				dataService.GetProducts(BrowseViewFilter.All, TitleFamily.Standard, titleType, BrowseSort.TitleAscending, null, null, null, null, false, null, null, out products, null, null, false);
			}

			return products != null && products.Count > 0;
		}
private static bool IsDigitalCodeButtonEnabled
		{
			get
			{
				IDataService dataService = ServiceLocator.Instance.GetService<IDataService>();
				List<IKioskProduct> products = null;
				if (dataService != null)
				{
					dataService.GetProducts(BrowseViewFilter.NewArrivals, TitleFamily.Standard, TitleType.DigitalCode, BrowseSort.TitleAscending, null, null, null, null, false, null, null, out products, null, null, false);
				}

				return products != null && products.Count > 0;
			}
		}
		private static void ProcessButtonClick(TitleType filterType, string analysisText)
		{
			// A cancel press (TitleType.Unknown) is logged as "Cancel" and leaves browse state
			// untouched.
			if (filterType == TitleType.Unknown)
			{
				AnalyticsService?.AddButtonPressEvent("FormatFilterPopupFilter", "Cancel");
			}
			else
			{
				AnalyticsService?.AddButtonPressEvent("FormatFilterPopupFilter", filterType.ToString());

				// Choosing a format resets paging to the first page and clears the price range and
				// studio filters, so earlier narrowing cannot hide the new format's titles.
				BrowseState.TitleType = filterType;
				BrowseState.BrowseSelectedSort = TitleTypeToSelectedSort(filterType);
				BrowseState.BrowseMode = BrowseFunctions.GetBrowseMode(filterType);
				BrowseState.PageNumber = 1;
				BrowseState.BrowsePriceRangeFilter = null;
				BrowseState.BrowseStudio = null;
			}

			// Cancel and format presses both navigate back; analysisText only labels the
			// navigation reason.
			OrchestrationService.ViewGoBackSafe("FormatFilterPopupViewController " + analysisText);
		}
/// <summary>
/// Any format without its own case, including Unknown, maps to BrowseSelectedSort.Unknown.
/// </summary>
private static BrowseSelectedSort TitleTypeToSelectedSort(TitleType filterType)
		{
			switch (filterType)
			{
				case TitleType.BluRay:
					return BrowseSelectedSort.TitleTypeBluray;
				case TitleType.Dvd:
					return BrowseSelectedSort.TitleTypeDvd;	
				case TitleType.DigitalCode:
					return BrowseSelectedSort.TitleTypeDigitalCode;
				case TitleType.FourK:
					return BrowseSelectedSort.TitleTypeUhd;
				default:
					return BrowseSelectedSort.Unknown;
			}
		}

		private static IBrowseState BrowseState
		{
			get { return Session.Session.Instance.BrowseState; }
		}

		private static void CreateAndStartTimer()
		{
			ITimerService timerService = ServiceLocator.Instance.GetService<ITimerService>();

			// The timeout comes from the TTS "medium" setting, defaulting to 15000 ms. It serves
			// as both the due time and the period of the timer.
			int timeOut = OrchestrationService.TTSGetTimeout("medium", 15000);
			ServiceLocator.Instance.GetService<IViewService>()?.GetCurrentViewAnalyticsName();

			// On expiry the popup logs a timeout and goes back, leaving browse state unchanged, as
			// a cancel press does.
			ITimer timer = timerService?.CreateTimer("FormatFilterPopupViewTimer", timeOut, timeOut, (o) =>
			{
				AnalyticsService?.AddTimeoutEvent(timeOut);
				OrchestrationService.ViewGoBackSafe("FormatFilterPopupViewController time out");
			});

			timer?.Start();
		}

		/// <summary>
		/// The timer is found and removed by the same name used in CreateAndStartTimer, so both
		/// names must stay identical.
		/// </summary>
		private static void StopAndRemoveTimer()
		{
			ITimerService timerService = ServiceLocator.Instance.GetService<ITimerService>();

			ITimer timer = timerService?.GetTimer("FormatFilterPopupViewTimer");
			timer?.Stop();
		
			timerService?.RemoveTimer("FormatFilterPopupViewTimer");
		}

		public static void LeaveFormatFilterPopupView()
		{
			StopAndRemoveTimer();

			StartIdleTimer();
		}
      }
}
