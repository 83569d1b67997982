/*
 * Builds the spoken guidance for the apply-promo screen from a view model that a delegate
 * supplies. GetSpeechControl creates two parts, a one-time intro and a looping promo list, and
 * then sets each part's owner. Each part's Refresh clears it and rebuilds its key mappings and
 * texts. The wording of the list comes from StoredPromoListTTSFunctions, using the view model's
 * PromoLogic.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.UI.Models;
using System;

namespace Brarito.Rental.Services.Controllers
{
    public class ApplyPromoViewTextToSpeech
    {
        public static ISpeechControl GetSpeechControl(Func<ApplyPromoViewModel> getViewModelFunction)
        {
            ISpeechControl result = new SpeechControl();
            result.Name = "tts_apply_promo_view";

            AddSpeechPartInstructions(result, getViewModelFunction);

            result.SpeechParts.ForEach(x => x.SpeechControl = result);

            return result;
        }

        #region SpeechParts
        #region Instructions
        private static void AddSpeechPartInstructions(ISpeechControl result, Func<ApplyPromoViewModel> getViewModelFunction)
        {
            // The delegate runs once, when the control is built. Both Refresh closures use this
            // captured model, so a later change of the control's DataContext does not reach them.
            ApplyPromoViewModel model = getViewModelFunction();
            ITextToSpeechService ttsService = ServiceLocator.Instance.GetService<ITextToSpeechService>();

            ISpeechPart speechPart = new SpeechPart
            {
                Sequence = 1,
                Name = "ApplyPromo",
                Loop = false,
                StartPause = 500,
                EndPause = 500
            };
            speechPart.Refresh = () =>
            {
                speechPart.Clear();
                AddBaseEvents(model, speechPart);

                speechPart.Texts.Add(new TextPart { Text = "Apply a Promo" });
                speechPart.Texts.Add(new TextPart { Text = "You're a promo pro! Which one would you like to use now?" });
            };
            result.SpeechParts.Add(speechPart);

            // Only this part loops, so the promo list and the Enter and Cancel hints repeat after
            // the intro has been spoken once.
            ISpeechPart speechPart2 = new SpeechPart()
            {
                Sequence = 2,
                Name = "PromoList",
                Loop = true,
                StartPause = 500,
                EndPause = 1000
            };
            speechPart2.Refresh = () =>
            {
                speechPart2.Clear();
                AddBaseEvents(model, speechPart2);

                StoredPromoListTTSFunctions.AddPromoListTTS(model.PromoLogic, ttsService, speechPart2, model);
                speechPart2.Texts.Add(new TextPart { Text = "Have another promo?  Press Enter to enter another promo code." });
                speechPart2.Texts.Add(new TextPart { Text = "To exit this screen, and go back to the previous screen, press 0 or Cancel." });
            };
            result.SpeechParts.Add(speechPart2);
        }
        #endregion

        /// <summary>
        /// Keys 0 and CANCEL both run CancelCommand and ENTER runs EnterPromoCommand, matching the
        /// spoken hints. These execute the handlers that ApplyPromoViewController registered on the
        /// view model.
        /// </summary>
        private static void AddBaseEvents(ApplyPromoViewModel model, ISpeechPart speechPart)
        {
            speechPart.Events.Add(new MapKeyPressToAction { KeyCode = "0", Action = () => model.CancelCommand.Execute(null) });
            speechPart.Events.Add(new MapKeyPressToAction { KeyCode = "CANCEL", Action = () => model.CancelCommand.Execute(null) });
            speechPart.Events.Add(new MapKeyPressToAction { KeyCode = "ENTER", Action = () => model.EnterPromoCommand.Execute(null) });
        }
        #endregion
    }
}
