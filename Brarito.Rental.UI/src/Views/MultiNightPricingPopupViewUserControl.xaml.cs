/*
 * A pricing popup with four buttons: one night, multi night, buy and cancel. Each click handler
 * named in the markup calls the matching method on the bound view model. Speech comes from the
 * model's delegate.
 */
using System.Windows;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The multi night pricing popup view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "MultiNightPricingPopupView")]
    public partial class MultiNightPricingPopupViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public MultiNightPricingPopupViewUserControl()
        {
            // Wires the four click handlers below to the markup's buttons, so no click is handled
            // before it runs.
            InitializeComponent();
        }

        /// <summary>
        /// Looked up anew for each click, so every handler does nothing while the DataContext is
        /// null or another type.
        /// </summary>
        private MultiNightPricingPopupViewModel Model => DataContext as MultiNightPricingPopupViewModel;

        public override ISpeechControl GetSpeechControl()
        {
            return Model?.OnGetSpeechControl?.Invoke();
        }

        private void ProcessOnOneNightButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessOnOneNightButtonClicked();
        }

        private void ProcessOnMultiNightButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessOnMultiNightButtonClicked();
        }

        private void ProcessOnBuyButtonClicked(object sender, RoutedEventArgs e)
        {
            // Only relays the click; the model does the buying.
            Model?.ProcessOnBuyButtonClicked();
        }

        private void ProcessOnCancelButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessOnCancelButtonClicked();
        }
    }
}
