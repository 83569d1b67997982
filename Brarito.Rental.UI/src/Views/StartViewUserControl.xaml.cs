/*
 * Code-behind of the start view. Thirteen private handlers each ignore their sender and event
 * arguments and call the method of the same name on the StartViewModel in the DataContext. Besides
 * the buttons, they cover the banner, the ADA-mode and language toggles,
 * ProcessExitTestScreenSaver and ProcessOnExitBurnInView. GetSpeechControl hands over the model's
 * speech control. No state is stored: the model is read afresh on each call, so every handler is a
 * no-op while the DataContext is not a StartViewModel.
 */
using System.Windows;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The start view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "StartView")]
    public partial class StartViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public StartViewUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The model is looked up on each access rather than cached. A DataContext replaced after
        /// construction is therefore picked up by the very next event.
        /// </summary>
        private StartViewModel Model => DataContext as StartViewModel;

        public override ISpeechControl GetSpeechControl()
        {
            // Returns null when there is no StartViewModel or when its OnGetSpeechControl delegate
            // is unset.
            return Model?.OnGetSpeechControl?.Invoke();
        }

        private void ProcessBuyMoviesButtonClick(object sender, RoutedEventArgs e)
        {
            Model?.ProcessBuyMoviesButtonClick();
        }

        private void ProcessExitTestScreenSaver(object sender, RoutedEventArgs e)
        {
            Model?.ProcessExitTestScreenSaver();
        }

        private void ProcessHelpButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessHelpButtonClicked();
        }

        private void ProcessPickupButtonClick(object sender, RoutedEventArgs e)
        {
            Model?.ProcessPickupButtonClick();
        }

        private void ProcessRentMovieButtonClick(object sender, RoutedEventArgs e)
        {
            Model?.ProcessRentMovieButtonClick();
        }

        private void ProcessReturnButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessReturnButtonClicked();
        }

        private void ProcessSignInButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessSignInButtonClicked();
        }

        private void ProcessOnBannerClicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessOnBannerClicked();
        }

        private void ProcessOnExitBurnInView(object sender, RoutedEventArgs e)
        {
            Model?.ProcessOnExitBurnInView();
        }

        private void ProcessOnRentAndBuyMoviesButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessOnRentAndBuyMoviesButtonClicked();
        }

        private void ProcessOnSignInButtonTooltipClicked(object sender, RoutedEventArgs e)
        {
            // This calls its own model method and does not go through ProcessSignInButtonClicked.
            // A tooltip press and a sign-in button press reach the model as separate calls.
            Model?.ProcessOnSignInButtonTooltipClicked();
        }

        private void ProcessOnToggleADAMode(object sender, RoutedEventArgs e)
        {
            Model?.ProcessOnToggleADAMode();
        }

        private void ProcessOnToggleLanguage(object sender, RoutedEventArgs e)
        {
            Model?.ProcessOnToggleLanguage();
        }
    }
}
