/*
 * Builds the text-to-speech control for the multi-night pricing popup. It has a single
 * instructions part whose Refresh callback fetches the view model and maps keys 1, 2 and 3 and
 * CANCEL to the popup's actions. It then speaks the header, the description, a prompt for each
 * visible option, the cancel prompt and finally the disclaimer.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.UI.Models;
using System;

namespace Brarito.Rental.Services.Controllers
{
	public class MultiNightPricingPopupViewTextToSpeech
	{
		/// <summary>
		/// The view model is obtained through the function only when Refresh runs, so the spoken
		/// content matches the model assigned at that time.
		/// </summary>
		public static ISpeechControl GetSpeechControl(Func<MultiNightPricingPopupViewModel> getMultiNightPricingPopupViewModelFunction)
		{
			ISpeechControl speechControl = new SpeechControl();
			speechControl.Name = "tts_multi_night_pricing_popup_view";

			AddSpeechPartInstructions(speechControl, getMultiNightPricingPopupViewModelFunction);

			speechControl.SpeechParts.ForEach(x => { x.SpeechControl = speechControl; });

			return speechControl;
		}

		private static void AddSpeechPartInstructions(ISpeechControl speechControl, Func<MultiNightPricingPopupViewModel> getMultiNightPricingPopupViewModelFunction)
		{
			ISpeechPart speechPart = new SpeechPart()
			{
				Name = TTSConstants.Instructions,
				Sequence = 1,
				KeySequenceDelay = 0,
				Loop = false,
				StartPause = 500,
				EndPause = 5000,
			};

			speechPart.Refresh = () =>
			{
				// Clearing first keeps repeated refreshes from accumulating duplicate mappings and
				// texts. A null view model leaves the part empty.
				speechPart.Clear();

				MultiNightPricingPopupViewModel viewModel = getMultiNightPricingPopupViewModelFunction();

				if (viewModel != null)
				{
					speechPart.Events.Add(new MapKeyPressToAction()
					{
						KeyCode = "CANCEL",
						Action = () => { viewModel.ProcessOnCancelButtonClicked(); }
					});

					// Keys 1 to 3 are registered whether or not their buttons are visible;
					// visibility decides only which prompts are spoken below.
					speechPart.Events.Add(new MapKeyPressToAction()
					{
						KeyCode = "1",
						Action = () => { viewModel.ProcessOnOneNightButtonClicked(); }
					});

					speechPart.Events.Add(new MapKeyPressToAction()
					{
						KeyCode = "2",
						Action = () => { viewModel.ProcessOnMultiNightButtonClicked(); }
					});

					speechPart.Events.Add(new MapKeyPressToAction()
					{
						KeyCode = "3",
						Action = () => { viewModel.ProcessOnBuyButtonClicked(); }
					});

					// The controller sets the header to the product name and the description to a
					// resource text.
					speechPart.Texts.Add(new TextPart()
					{
						Text = viewModel.HeaderText
					});

					speechPart.Texts.Add(new TextPart()
					{
						Text = viewModel.DescriptionText,
					});

					if (viewModel.OneNightButtonVisibility == System.Windows.Visibility.Visible)
					{
						// This joins the button's two texts, so the day count and price set by the
						// controller are read as "… FOR <price>, press 1."
						speechPart.Texts.Add(new TextPart()
						{
							Text = $"{viewModel.OneNightButtonText1} FOR {viewModel.OneNightButtonText2}, press 1."
						});
					}

					if (viewModel.MultiNightButtonVisibility == System.Windows.Visibility.Visible)
					{
						speechPart.Texts.Add(new TextPart()
						{
							Text = $"{viewModel.MultiNightButtonText1} FOR {viewModel.MultiNightButtonText2}, press 2."
						});
					}

					if (viewModel.BuyButtonVisibility == System.Windows.Visibility.Visible)
					{
						speechPart.Texts.Add(new TextPart()
						{
							Text = $"{viewModel.BuyButtonText1} FOR {viewModel.BuyButtonText2}, press 3."
						});
					}

					speechPart.Texts.Add(new TextPart()
					{
						Text = "To cancel, press cancel.",
					});

					// The disclaimer is spoken last. It can be an empty string when neither a
					// multi-night price nor the buy option is offered.
					speechPart.Texts.Add(new TextPart()
					{
						Text = viewModel.DisclaimerText,
					});
				}
			};

			speechControl.SpeechParts.Add(speechPart);
		}

		private class TTSConstants
		{
			public const string Instructions = "Instructions";
		}
	}
}
