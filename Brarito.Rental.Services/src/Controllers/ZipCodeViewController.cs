/*
 * Runs a screen where the user types a five-character code on an on-screen keypad and then taps
 * Next. ConfigureZipCodeView builds the view model, hooks up the keypad events, adds an optional
 * ad and text-to-speech, starts the idle timer and binds the model to the view. The keypad
 * handlers do not keep the model; each one reads it back from the view's DataContext. A static
 * flag, reset on every configure, lets the Next callback run at most once per configuration.
 */
using Brarito.KioskEngine.ComponentModel;
using System;
using System.Windows;

namespace Brarito.Rental.Services.Controllers
{
    public class ZipCodeViewController : BaseViewController
    {
       
        /// <summary>
        /// Static, so every use of the screen shares it. It is cleared in ConfigureZipCodeView and
        /// set by the first Next click, so repeated taps are ignored until the screen is configured
        /// again.
        /// </summary>
        private static bool _hasNextBeenClicked;
        public static void ConfigureZipCodeView( Action<string> nextAction )
        {
            _hasNextBeenClicked = false;
            if (GetViewUserControl() is Rental.UI.Views.ZipCodeViewUserControl viewUserControl)
            {
                OrchestrationService.SetCurrentUICulture();

                // Note2 is filled only when the session's preauthorize result asks for a prompt,
                // with the day count turned into a word. Next starts disabled because DisplayText
                // starts empty.
                var viewModel = new Rental.UI.Models.ZipCodeViewModel
                {
                    KeypadModel = new Rental.UI.Models.KeypadModel
                    {
                        ClearAllButtonText = Rental.UI.Properties.Resources.keypad_clear_all_button_text,
                        BackButtonText = Rental.UI.Properties.Resources.keypad_back_button_text
                    },
                    RequiredLength = 5,
                    DisplayText = "",
                    HeaderLabelText = Rental.UI.Properties.Resources.zip_code_header_text,
                    Header2LabelText = Rental.UI.Properties.Resources.zip_code_header_text2,
                    Note1LabelText = Rental.UI.Properties.Resources.zip_code_note_text,
                    Note2LabelText = Services.Session.Session.Instance?.PreauthorizeResult?.PromptRequired == true ? string.Format(Rental.UI.Properties.Resources.zip_code_auth_text, ConvertAuthorizeDays(Services.Session.Session.Instance.PreauthorizeResult.AuthDays)) : null,
                    NextButtonText = Rental.UI.Properties.Resources.zip_code_next_button_text.ToUpper(),
                    IsNextButtonEnabled = false,
                    OnNextButtonClicked = (s) => 
                    {
                        if (_hasNextBeenClicked) return; 
                        _hasNextBeenClicked = true;
                        nextAction?.Invoke(s); 
                    }
                };

                // The handlers capture nothing from this call. They find the model through
                // GetZipCodeViewModel, which works only once the DataContext is assigned below.
                viewModel.KeypadModel.OnNumberButtonClicked += KeypadModel_OnNumberButtonClicked;
                viewModel.KeypadModel.OnClearAllButtonClicked += KeypadModel_OnClearAllButtonClicked;
                viewModel.KeypadModel.OnBackButtonClicked += KeypadModel_OnBackButtonClicked;

                ConfigureAdImage(viewModel);
                ConfigureTTS(viewModel);


                OrchestrationService.StartIdleTimer("idle_timer", false);
                viewUserControl.DataContext = viewModel;
                // AdImpression is null when no ad was found or the ad step was skipped, so the
                // null-conditional calls do nothing in that case.
                viewModel?.AdImpression?.Start();
            }
        }

        public static void OnLeave(IViewFrameInstance viewFrameInstance)
        {
            // Looks up the model by the frame's id. If no model or impression exists, null is
            // passed on.
            RecordAdImpression(GetViewModel<Rental.UI.Models.ZipCodeViewModel>(viewFrameInstance.Id)?.AdImpression);
        }

        /// <summary>
        /// Builds a resource key from the number, for example 3 gives "number_3", and returns that
        /// text in lower case. If the lookup throws, number_5 is used instead. A key that is not
        /// found gives null from GetString, so the method returns null.
        /// </summary>
        private static string ConvertAuthorizeDays(int authorizeDays)
        {
            string resouce = null;
            try
            {
                string resouceKey = $"number_{authorizeDays}";
                resouce = UI.Properties.Resources.ResourceManager.GetString(resouceKey);
            }
            catch { resouce = UI.Properties.Resources.number_5; }

            return resouce?.ToLower();
        }

        private static Rental.UI.Models.ZipCodeViewModel GetZipCodeViewModel()
        {
            if (GetViewUserControl() is Rental.UI.Views.ZipCodeViewUserControl viewUserControl)
            {
                return viewUserControl.DataContext as Rental.UI.Models.ZipCodeViewModel;
            }

            return null;
        }

        private static void ConfigureAdImage(Rental.UI.Models.ZipCodeViewModel zipCodeViewModel)
        {
            // In accessible mode no ad is requested, and the ad properties keep their defaults.
            if (!ApplicationState.IsADAAccessible)
            {
                Rental.Model.Ads.IAd adImage = Core.ServiceLocator.Instance.GetService<Model.Ads.IAdService>()?.GetScreenAd(Model.Ads.AdLocation.ZipCode);

                zipCodeViewModel.AdImpression = adImage == null ? null : new KioskClientService.Ads.AdImpression() { Ad = adImage, AdLocation = Model.Ads.AdLocation.ZipCode };
                zipCodeViewModel.AdImageSource = adImage?.Image;
                zipCodeViewModel.AdImageVisibility = adImage?.Image == null ? Visibility.Collapsed : Visibility.Visible;
                // Without an image, a top margin of 49 is applied to the stack panel.
                zipCodeViewModel.StackPanelMargin = adImage?.Image == null ? new Thickness(0, 49, 0, 0) : new Thickness(0, 0, 0, 0);
            }
        }

        private static void ConfigureTTS(Rental.UI.Models.ZipCodeViewModel zipCodeViewModel)
        {
            var ttsService = Core.ServiceLocator.Instance.GetService<ITextToSpeechService>();
            if (ttsService != null && ttsService.TTSEnabled == true)
            {
                // The delegate is set only when the service exists and TTS is enabled. It passes a
                // lookup rather than the model, so speech reads whatever model is bound when it
                // runs.
                zipCodeViewModel.OnGetSpeechControl = () =>
                {
                    return Rental.Services.Controllers.ZipCodeViewTextToSpeech.GetSpeechControl(() =>
                    {
                        return GetZipCodeViewModel();
                    });
                };
            }
        }

        private static void KeypadModel_OnNumberButtonClicked( string key )
        {
            var viewModel = GetZipCodeViewModel();
            // A key is appended only while the text is shorter than RequiredLength. With "1234", a
            // fifth key is added; with "12345", further keys are dropped.
            if( viewModel != null && key != null && viewModel.DisplayText.Length < viewModel.RequiredLength )
            {
                viewModel.DisplayText += key;
                UpdateIsNextButtonEnabled();
            }
        }

        private static void KeypadModel_OnClearAllButtonClicked()
        {
            var viewModel = GetZipCodeViewModel();
            if ( viewModel != null )
            {
                viewModel.DisplayText = "";
                UpdateIsNextButtonEnabled();
            }
        }

        private static void KeypadModel_OnBackButtonClicked()
        {
            var viewModel = GetZipCodeViewModel();
            if ( viewModel != null && viewModel.DisplayText.Length > 0 )
            {
                viewModel.DisplayText = viewModel.DisplayText.Remove(viewModel.DisplayText.Length - 1);
                UpdateIsNextButtonEnabled();
            }
        }

        private static void UpdateIsNextButtonEnabled()
        {
            var viewModel = GetZipCodeViewModel();
            if( viewModel != null )
            {
                // True only at exactly RequiredLength: four characters gives false, five gives
                // true.
                viewModel.IsNextButtonEnabled = viewModel.DisplayText.Length == viewModel.RequiredLength;
            }
        }
    }
}
