/*
 * Builds the text-to-speech control for a message popup. GetSpeechControl creates a named control,
 * adds one instructions part, then points each part back at its owning control. That part fills
 * itself only when its Refresh action runs. Each refresh calls the supplied function for the
 * current view model and reads the title, the message and two button prompts from it. It also maps
 * the CANCEL key to the first button and the ENTER key to the second.
 */
namespace Brarito.Rental.Services.Controllers
{
	using KioskEngine.ComponentModel.TextToSpeech;
	using KioskEngine.Environment.TextToSpeech;
	using UI.Models;
	using System;

	public class MessagePopupViewTextToSpeech
	{
		public static ISpeechControl GetSpeechControl(Func<MessagePopupViewModel> getMessagePopupViewModelFunction)
		{
			ISpeechControl speechControl = new SpeechControl
			{
				Name = "tts_message_popup_view"
			};

			AddSpeechPartInstructions(speechControl, getMessagePopupViewModelFunction);

            // This back-reference is set after every part has been added, so it covers each part
            // that AddSpeechPartInstructions created.
            speechControl.SpeechParts.ForEach(x =>
            {
                x.SpeechControl = speechControl;
            });

			return speechControl;
		}

		private static void AddSpeechPartInstructions(ISpeechControl speechControl, Func<MessagePopupViewModel> getMessagePopupViewModelFunction)
		{
			var speechPart = new SpeechPart
			{
				Name = TTSConstants.Instructions,
				Sequence = 1,
				KeySequenceDelay = 0,
				Loop = false,
				StartPause = 500,
				EndPause = 5000,
			};

			// Refresh clears the part first, so running it again replaces the texts and key
			// mappings rather than adding a second copy.
			speechPart.Refresh = new Action(() =>
			{
				speechPart.Clear();

				// The view model is fetched on each refresh, so the part always reads the model
				// that is current at that moment.
				var viewModel = getMessagePopupViewModelFunction();

				// When the function returns null, the part stays empty after clearing, with no
				// text and no key mappings.
				if (viewModel != null)
				{
					speechPart.Events.Add(new MapKeyPressToAction
					{
						KeyCode = "CANCEL",
						Action = new Action(() => { viewModel.OnButton1Clicked(); })
					});

					speechPart.Events.Add(new MapKeyPressToAction
					{
						KeyCode = "ENTER",
						Action = new Action(() => { viewModel.OnButton2Clicked(); })
					});

					speechPart.Texts.Add(new TextPart
					{
						Text = viewModel.Title
					});

					speechPart.Texts.Add(new TextPart
					{
						Text = viewModel.Message
					});

					speechPart.Texts.Add(new TextPart
					{
						Text = $"For {viewModel.Button1Text}, press the CANCEL key."
					});

					speechPart.Texts.Add(new TextPart
					{
						Text = $"For {viewModel.Button2Text}, press the ENTER key."
					});
				}
			});

			speechControl.SpeechParts.Add(speechPart);
		}

		private class TTSConstants
		{
			public const string Instructions = "Instructions";
		}
	}
}
