/*
 * Loads the phone and pin markup and relays three clicks to the bound view model: sign in, start
 * and terms. It also returns the speech control that the model's delegate supplies.
 */
using System.Windows;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The phone and pin view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "PhoneAndPinView")]
    public partial class PhoneAndPinViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public PhoneAndPinViewUserControl()
        {
            // Wires the three click handlers below to the markup's buttons, so it must run before
            // any click.
            InitializeComponent();
        }

        /// <summary>
        /// Looked up on every access, so each handler does nothing when the DataContext is null or
        /// of another type.
        /// </summary>
        private PhoneAndPinViewModel Model => DataContext as PhoneAndPinViewModel;

        public override ISpeechControl GetSpeechControl()
        {
            return Model?.OnGetSpeechControl?.Invoke();
        }

        private void ProcessOnSignInButtonClicked(object sender, RoutedEventArgs e)
        {
            // Only relays the click; the model does the work.
            Model?.ProcessOnSignInButtonClicked();
        }

        private void ProcessOnStartButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessOnStartButtonClicked();
        }

        private void ProcessOnTermsButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessOnTermsButtonClicked();
        }
    }
}
