/*
 * Builds the text-to-speech control for the format selection popup. It has a single instructions
 * part whose Refresh callback fetches the popup's view model through the supplied function. From
 * that model it rebuilds the spoken prompts and maps the keypad keys to the popup's actions, so
 * what is spoken follows the popup's state each time it is refreshed.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.UI.Models;
using System;

namespace Brarito.Rental.Services.Controllers
{
	public class FormatFilterPopupViewTextToSpeech
	{
		/// <summary>
		/// The view model is read only when Refresh runs, not here. A popup whose model changes
		/// after this call is still spoken correctly.
		/// </summary>
		public static ISpeechControl GetSpeechControl(Func<FormatSelectionPopupViewModel> getFormatFilterPopupViewModelFunction)
		{
			ISpeechControl speechControl = new SpeechControl();
			speechControl.Name = "tts_format_filter_popup_view";

			AddSpeechPartInstructions(speechControl, getFormatFilterPopupViewModelFunction);

			// The back-reference is set after every part has been added, so each part can reach
			// its owning control.
			speechControl.SpeechParts.ForEach(x => { x.SpeechControl = speechControl; });

			return speechControl;
		}

		private static void AddSpeechPartInstructions(ISpeechControl speechControl, Func<FormatSelectionPopupViewModel> getFormatFilterPopupViewModelFunction)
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

			// Clearing first keeps repeated refreshes from stacking duplicate key mappings and
			// texts. If the function returns null, the part is left empty and no keys are mapped.
			speechPart.Refresh = () =>
			{
				speechPart.Clear();

				FormatSelectionPopupViewModel viewModel = getFormatFilterPopupViewModelFunction();

				if (viewModel != null)
				{
					speechPart.Events.Add(new MapKeyPressToAction()
					{
						KeyCode = "CANCEL",
						Action = () => { viewModel.ProcessCancelButtonClicked(); }
					});

					speechPart.Texts.Add(new TextPart()
					{
						Text = "pick your format",
					});

					// Keys are numbered from 1 in ButtonData order. For example, the third button
					// is announced as "press 3" and mapped to key "3". Its action uses that
					// button's Format, not the counter.
					var buttonIndex = 1;
					foreach (FormatButtonData button in viewModel.ButtonData)
					{
						speechPart.Events.Add(new MapKeyPressToAction()
						{
							KeyCode = buttonIndex.ToString(),
							Action = () => { viewModel.ProcessFormatButtonClicked(button.Format); }
						});

						speechPart.Texts.Add(new TextPart()
						{
							Text = $"For {button.Text}, press {buttonIndex.ToString()}.",
						});

						buttonIndex++;
					}

					speechPart.Texts.Add(new TextPart()
					{
						Text = "To cancel, press cancel.",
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
