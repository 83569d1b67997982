/*
 * Drives a kiosk screen that asks the user to confirm applying a chosen promo code.
 * ConfigurePromoConfirmationView swaps the idle timer for a screen timeout and fills the view
 * model stored as the view's DataContext. It wires cancel and apply commands that navigate back
 * and then call the caller's callbacks, and it sets up text-to-speech when that is enabled.
 * LeavePromoConfirmationView removes the screen timer and restarts the idle timer. The speech
 * helper maps keypad keys to the same commands, so keypad and touch input share one path.
 */
using System;
using System.Windows;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.UI;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.Services.Controllers
{
    public class PromoConfirmationViewController : BaseViewController
    {
        /// <summary>
        /// The key that CreateAndStartTimer and StopAndRemoveTimer both use to find this screen's
        /// timer in the timer service.
        /// </summary>
        private const string timerName = "PromoConfirmationViewTimer";

        public static void ConfigurePromoConfirmationView(PromoConfirmationInfo promoInfo)
        {
            // Stopping the idle timer first means only this screen's timeout can navigate away
            // while it is shown.
            StopIdleTimer();
            CreateAndStartTimer();

            FrameworkElement viewUserControl = GetViewUserControl();
            if (viewUserControl != null)
            {
                // An existing model on the view is reused, so each configure call overwrites its
                // texts and commands.
                var viewModel = GetViewModel() ?? new PromoConfirmationViewModel();
                viewModel.MaskedPromoCode = promoInfo.promoCodeModel.MaskedPromoCode;
                viewModel.PromoCode = promoInfo.promoCodeModel.PromoCode;
                viewModel.DescriptionText = promoInfo.promoCodeModel.PromoCodeDescription;
                viewModel.ApplyButtonText = (Resources.confirm_promo_apply_button_text);
                viewModel.CancelButtonText = (Resources.cancel_button);
                // The expiration date is formatted month/day/year, so the fifth of March 2030
                // appears as 03/05/2030 in the legal text.
                viewModel.LegalText = string.Format(Resources.confirm_promo_legal_text, promoInfo.promoCodeModel.ExpirationDate.ToString("MM/dd/yyyy"));

                viewModel.CancelCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(),
                    () =>
                    {
                        AnalyticsService?.AddButtonPressEvent("PromoConfirmationCancel");
                        // Navigation back happens before the caller's cancel callback runs.
                        OrchestrationService.ViewGoBackSafe("PromoConfirmCancel");

                        promoInfo.CancelAction?.Invoke();
                    });

                // The string parameter is the promo code passed to the apply callback; the speech
                // path supplies the model's PromoCode.
                viewModel.ApplyCommand = DynamicRouting.RegisterRoutedCommand<string>(new DynamicRoutedCommand(),
                    (p) =>
                    {
                        AnalyticsService?.AddButtonPressEvent("PromoConfirmationApplyPromo");
                        OrchestrationService.ViewGoBackSafe("PromoConfirmApply");
                        promoInfo.ApplyPromoCodeAction?.Invoke(p);
                    });

                viewUserControl.DataContext = viewModel;

                ConfigureTTS(viewModel);
            }
        }

        internal static void LeavePromoConfirmationView()
        {
            StopAndRemoveTimer();
            StartIdleTimer(false);
        }

        private static void ConfigureTTS(PromoConfirmationViewModel viewModel)
        {
            var ttsService = ServiceLocator.Instance.GetService<ITextToSpeechService>();
            if (ttsService != null && ttsService.TTSEnabled)
            {
                // GetViewModel is passed as a delegate, so the model is read from the view when
                // the speech control is built, not now.
                viewModel.OnGetSpeechControl = () => { return PromoConfirmationViewTextToSpeech.GetSpeechControl(GetViewModel); };

            }
        }

        private static PromoConfirmationViewModel GetViewModel()
        {
            var viewControl = GetViewUserControl();
            if (viewControl != null)
            {
                return viewControl.DataContext as PromoConfirmationViewModel;
            }

            return null;
        }

        private static void CreateAndStartTimer()
        {
            var timerService = ServiceLocator.Instance.GetService<ITimerService>();
            // The "long" timeout is used, or 40000 ms if none is found; it is passed as both of
            // CreateTimer's time arguments.
            int timeout = OrchestrationService.TTSGetTimeout("long", 40000);
            timerService?.CreateTimer(timerName, timeout, timeout, (o) =>
            {
                AnalyticsService?.AddTimeoutEvent(timeout);
                // On expiry the screen only navigates back, and neither promo callback is invoked.
                OrchestrationService.ViewGoBackSafe($"{nameof(PromoConfirmationViewController)} time out");
            })?.Start();
        }

        private static void StopAndRemoveTimer()
        {
            var timerService = ServiceLocator.Instance.GetService<ITimerService>();

            // Null-conditional calls let a missing service or timer pass without error.
            var promoConfirmationTimer = timerService?.GetTimer(timerName);
            promoConfirmationTimer?.Stop();

            timerService?.RemoveTimer(timerName);
        }
    }

    internal class PromoConfirmationViewTextToSpeech
    {
        internal static ISpeechControl GetSpeechControl(Func<PromoConfirmationViewModel> getViewModelFunction)
        {
            ISpeechControl result = new SpeechControl()
            {
                Name = "tts_confirm_promo_view"
            };

            AddSpeechPartInstructions(result, getViewModelFunction);

            // Each speech part gets a reference back to its owning control.
            result.SpeechParts.ForEach(x =>
            {
                x.SpeechControl = result;
            });

            return result;
        }

        private static void AddSpeechPartInstructions(ISpeechControl result, Func<PromoConfirmationViewModel> getViewModelFunction)
        {
            // The model is fetched once here, and every Refresh below uses this same instance.
            PromoConfirmationViewModel viewModel = getViewModelFunction();

            ISpeechPart dialog = new SpeechPart()
            {
                Sequence = 1,
                Name = "dialog",
                Loop = true,
                StartPause = 500,
                EndPause = 500
            };

            dialog.Refresh = () =>
            {
                // Refresh clears the part and rebuilds it, so the spoken texts and key events come
                // from the model's values at each refresh.
                dialog.Clear();

                // Keys 0 and CANCEL both run the cancel command, matching the spoken instructions
                // below.
                dialog.Events.Add(new MapKeyPressToAction { KeyCode = "0", Action = () => { viewModel.CancelCommand.Execute(null); } });
                dialog.Events.Add(new MapKeyPressToAction { KeyCode = "CANCEL", Action = () => { viewModel.CancelCommand.Execute(null); } });

                // ENTER and 1 both apply, passing the model's full PromoCode rather than the
                // masked one.
                dialog.Events.Add(new MapKeyPressToAction { KeyCode = "ENTER", Action = () => { viewModel.ApplyCommand.Execute(viewModel.PromoCode); } });
                dialog.Events.Add(new MapKeyPressToAction { KeyCode = "1", Action = () => { viewModel.ApplyCommand.Execute(viewModel.PromoCode); } });

                // Only the trailing characters of the masked code are spoken, not the whole code.
                dialog.Texts.Add(new TextPart() { Text = "You have selected the Promo ending with " + StoredPromoListTTSFunctions.GetMaskedPromoCodeEndCharacters(viewModel.MaskedPromoCode)});
                dialog.Texts.Add(new TextPart(){ Text = viewModel.DescriptionText});
                dialog.Texts.Add(new TextPart() { Text = "To return to the previous screen without applying the promo code press 0 or cancel."});
                dialog.Texts.Add(new TextPart() { Text = "To apply the promo code press 1 or enter."});
                dialog.Texts.Add(new TextPart() { Text = viewModel.LegalText});
            };
            result.SpeechParts.Add(dialog);
        }
    }
}
