/*
 * Shows the multi-disc vend notice and runs a stored continuation once it is dismissed.
 * ConfigureView builds a view model, fills its text from the current rental cart and attaches a
 * speech builder when TTS is enabled. It then binds the model to the view and starts a named
 * timeout timer. The Okay button and the timer expiry both go through ExecuteCallback. Under a
 * shared lock, it uses the model's CallbackExecuted flag so that whichever comes second only logs.
 * LeaveView removes the timer by the same name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Services.KioskProduct;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;

namespace Brarito.Rental.Services.Controllers
{
    public class MultiDiscVendViewController : BaseViewController
    {
        public static void ConfigureView(Action continueAction)
        {
            // This static field is shared by every call, so a later ConfigureView replaces the
            // continuation that an earlier one stored.
            _continueAction = continueAction;

            var view = GetViewUserControl();
            // Without a view nothing is configured, including the timer, so the continuation can
            // only run through an earlier setup.
            if (view != null)
            {
                OrchestrationService.SetCurrentUICulture();

                var multiDiscVendViewModel = new MultiDiscVendViewModel();

                multiDiscVendViewModel.OkayButtonAction += OkayButtonClickedAction;

                PopulateModelText(multiDiscVendViewModel);

                ConfigureTTS(multiDiscVendViewModel);

                view.DataContext = multiDiscVendViewModel;

                var textToSpeechService = ServiceLocator.Instance.GetService<ITextToSpeechService>();

                // The timeout is 35000 ms with TTS enabled and 15000 ms otherwise. The same value
                // is passed as both timing arguments of CreateTimer.
                var timerExpireMilliseconds = textToSpeechService != null && textToSpeechService.TTSEnabled ? 35000 : 15000;

                // With no timer service registered, no timer is created, and the view continues
                // only when Okay is pressed.
                var timer = ServiceLocator.Instance.GetService<ITimerService>()?.CreateTimer(Constants.MultiDiscVendViewTimer, timerExpireMilliseconds, timerExpireMilliseconds, x =>
                {
                    LogHelper.Instance.Log($"{Constants.MultiDiscVendViewTimer} executed");
                    ExecuteCallback(false);
                });
                timer?.Start();
            }
        }

        private static void OkayButtonClickedAction()
        {
            ExecuteCallback(true);
        }

        private static void ExecuteCallback(bool fromOkayButton)
        {
            // The view model is looked up again from the current view instead of being captured.
            // If no model is found, neither the button nor the timer does anything.
            var multiDiscVendViewModel = GetViewModel<MultiDiscVendViewModel>();

            if (multiDiscVendViewModel != null)
            {
                // The check and the setting of CallbackExecuted happen inside the lock, so the
                // timer thread and a button press cannot both pass the check.
                LockHelper.TryLockObject(_lock, () =>
                {
                    if (!multiDiscVendViewModel.CallbackExecuted)
                    {
                        multiDiscVendViewModel.CallbackExecuted = true;

                        if (fromOkayButton)
                        {
                            // Analytics are recorded only for the button path, not for the timer
                            // expiry.
                            AnalyticsService?.AddButtonPressEvent("MultiDiscVendOkay", null);
                        }

                        _continueAction?.Invoke();
                    }
                    else
                    {
                        LogHelper.Instance.Log("ExecuteCallback was already executed.");
                    }
                }, "ExecuteCallback.Execute"); 
            }
        }



        private static void PopulateModelText(MultiDiscVendViewModel multiDiscVendViewModel)
        {
            var rentalShoppingCart = RentalShoppingCartService?.CurrentRentalShoppingCart;
            var numberOfDiscs = 0;

            var productNames = new List<string>();
            var count = 0;
            if (rentalShoppingCart != null)
            {
                // Filtering to DiscNumber 1 picks only the disc-1 items marked MultiDisc, so a
                // multi-disc title is listed by that item alone.
                var multiDiscTitleItems = rentalShoppingCart.TitleItems.Where(x => x.MultiDisc && x.DiscNumber == 1);

                foreach (var titleItem in multiDiscTitleItems)
                {
                    if (titleItem?.TitleProduct != null)
                    {
                        count++;
                        var displayName = BrowseFunctions.GetProductDisplayName(titleItem.TitleProduct);

                        // If the title type is missing from the dictionary, titleTypeProperty
                        // stays null and titleTypeString becomes a single space.
                        TitleTypeProperties.Properties.TryGetValue(titleItem.TitleProduct.TitleType, out TitleTypeProperty titleTypeProperty);
                        var titleTypeString = $" {titleTypeProperty?.GetName(Resources.ResourceManager)}";

                        var mdvProduct = titleItem.TitleProduct as MDVProduct;
                        // A product that is not an MDVProduct is shown as 1 disc here, while
                        // numberOfDiscs below falls back to 2 for it.
                        var discsString = $" ({mdvProduct?.TitleProducts?.Count??1} {Resources.multi_disc_vend_discs_text})";
                        productNames.Add($"{displayName} {titleTypeString} {discsString}");

                        // numberOfDiscs is overwritten for each title, so it ends as the last
                        // title's count. For example, titles with 2 and then 3 discs give "3".
                        numberOfDiscs = mdvProduct?.TitleProducts?.Count ?? 2;
                    }
                }
            }
            

            // Only exactly one title selects the single wording. Zero titles, as with a null cart,
            // or two or more titles select the multiple wording.
            if (count == 1)
            {
                multiDiscVendViewModel.NoteBodyText = Resources.multi_disc_vend_note_body_single_mdv;
                multiDiscVendViewModel.GrabDiscsText = Resources.multi_disc_vend_grab_discs_text_single_mdv;
            }
            else
            {
                multiDiscVendViewModel.NoteBodyText = Resources.multi_disc_vend_note_body_multiple_mdv;
                multiDiscVendViewModel.GrabDiscsText = Resources.multi_disc_vend_grab_discs_text_multiple_mdv;
            }

            multiDiscVendViewModel.HeaderText = Resources.multi_disc_vend_header;
            // The product list becomes one comma-separated string, or stays empty when no titles
            // were found.
            multiDiscVendViewModel.ProductListText = productNames.Join(", ");
            multiDiscVendViewModel.NoteHeaderText = Resources.multi_disc_vend_note_header;
            multiDiscVendViewModel.DiscVendText = Resources.disc_vend;
            multiDiscVendViewModel.NumberOfDiscsText = numberOfDiscs.ToString();
            multiDiscVendViewModel.OkayButtonText = Resources.multi_disc_vend_okay;
        }


        private static void ConfigureTTS(MultiDiscVendViewModel multiDiscVendViewModel)
        {
            var textToSpeechService = ServiceLocator.Instance.GetService<ITextToSpeechService>();
            if (textToSpeechService != null && textToSpeechService.TTSEnabled)
            {

                if (multiDiscVendViewModel != null)
                {
                    // The speech control is built only when the model calls this function. When
                    // TTS is off, OnGetSpeechControl is left unset.
                    multiDiscVendViewModel.OnGetSpeechControl = new Func<ISpeechControl>(() =>
                    {
                        var speechControl = new SpeechControl
                        {
                            Name = "tts_multi_disc_vend_view",
                        };

                        // This part loops, with a 10000 ms pause after each pass, until the view
                        // changes.
                        var speechPart = new SpeechPart
                        {
                            Name = "Intro",
                            Loop = true,
                            StartPause = 250,
                            EndPause = 10000,
                        };

                        // Each refresh clears the part and reads the model's current text
                        // properties. The spoken text therefore follows whatever PopulateModelText
                        // placed there.
                        speechPart.Refresh = new Action(() =>
                        {
                            speechPart.Clear();

                            speechPart.Texts.Add(new TextPart
                            {
                                Text = multiDiscVendViewModel?.HeaderText
                            });

                            speechPart.Texts.Add(new TextPart
                            {
                                Text = multiDiscVendViewModel?.ProductListText
                            });

                            speechPart.Texts.Add(new TextPart
                            {
                                Text = multiDiscVendViewModel?.GrabDiscsText
                            });

                            speechPart.Texts.Add(new TextPart
                            {
                                Text = multiDiscVendViewModel?.NoteHeaderText
                            });

                            speechPart.Texts.Add(new TextPart
                            {
                                Text = multiDiscVendViewModel?.NoteBodyText
                            });

                            speechPart.Texts.Add(new TextPart
                            {
                                Text = "To continue press ENTER"
                            });

                            speechPart.Events.Add(new MapKeyPressToAction
                            {
                                KeyCode = "ENTER",
                                Action = new Action(() => { multiDiscVendViewModel?.ProcessOkayButtonClick(); })
                            });
                        });

                        speechControl.SpeechParts.Add(speechPart);

                        // Parts are numbered from 0 in the order they were added. With the single
                        // part here, Intro gets sequence 0.
                        var sequence = 0;
                        speechControl.SpeechParts.ForEach(x => x.Sequence = sequence++);

                        return speechControl;
                    });
                }
            }
        }

        public static void LeaveView() 
        {
            // The timer is removed by the name that ConfigureView registered it under.
            OrchestrationService.RemoveTimer(Constants.MultiDiscVendViewTimer);
        }

        /// <summary>
        /// One lock object serves every ExecuteCallback call for this controller.
        /// </summary>
        private static object _lock = new object();
        private static Action _continueAction;
        public class Constants
        {
            public const string MultiDiscVendViewTimer = "multi_disc_vend_view_timer";
            public const string Intro = "Intro";
            
        }
    }
}
