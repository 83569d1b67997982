/*
 * Loads the perks offer details markup, returns the bound model's speech control, and relays the
 * cancel button click to that model.
 */
using System.Windows;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The perks offer details view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "PerksOfferDetailsView")]
    public partial class PerksOfferDetailsViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public PerksOfferDetailsViewUserControl()
        {
            // Hooks the cancel handler below to its markup button, so it must run before any
            // click.
            InitializeComponent();
        }

        /// <summary>
        /// Read afresh on every access, so a null or other-typed DataContext makes the handlers
        /// below do nothing.
        /// </summary>
        private PerksOfferDetailsViewModel Model => DataContext as PerksOfferDetailsViewModel;

        public override ISpeechControl GetSpeechControl()
        {
            return Model?.OnGetSpeechControl?.Invoke();
        }

        private void ProcessOnCancelButtonClicked(object sender, RoutedEventArgs e)
        {
            // Relays the click only; the model decides what cancelling means.
            Model?.ProcessOnCancelButtonClicked();
        }
    }
}
