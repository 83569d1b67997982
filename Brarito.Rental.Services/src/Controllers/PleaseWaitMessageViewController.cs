/*
 * Shows the please-wait message screen. It switches the UI culture and puts the please-wait
 * resource text into a new view model. When a text-to-speech service exists and is enabled, it
 * also attaches a factory that builds a looping speech control reading that text. Unlike the other
 * screens here, it neither stops nor starts the idle timer.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.UI;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using System.Windows;
using Brarito.Core;

namespace Brarito.Rental.Services.Controllers
{
    public class PleaseWaitMessageViewController : BaseViewController
    {
        public static void ConfigureView()
        {
            var view = GetViewUserControl();
            if (view != null)
            {
                SetCurrentUICulture();
                var viewModel = new PleaseWaitMessageViewModel();
                viewModel.TitleMessage = Resources.please_wait_message;
                ConfigureTTS(viewModel);
                view.DataContext = viewModel;
            }
        }

        private static void ConfigureTTS(PleaseWaitMessageViewModel pleaseWaitMessageViewModel)
        {
            var textToSpeechService = ServiceLocator.Instance.GetService<ITextToSpeechService>();
            if (textToSpeechService != null && textToSpeechService.TTSEnabled)
            {
                if (pleaseWaitMessageViewModel != null)
                {
                    // The factory builds a new speech control on each call. Its single Main part
                    // loops with a StartPause of 250, and its Refresh clears the part and re-reads
                    // TitleMessage, so the speech follows later changes to that property.
                    pleaseWaitMessageViewModel.OnGetSpeechControl = () =>
                    {
                        var speechControl = new SpeechControl { Name = "tts_please_wait_message_view" };

                        var mainSpeechPart = new SpeechPart { Name = "Main", Loop = true, StartPause = 250 };
                        mainSpeechPart.Refresh = () =>
                        {
                            mainSpeechPart.Clear();
                            mainSpeechPart.Texts.Add(new TextPart { Text = pleaseWaitMessageViewModel?.TitleMessage });
                        };

                        speechControl.SpeechParts.Add(mainSpeechPart);

                        return speechControl;
                    };
                }
            }
        }
    }
}
