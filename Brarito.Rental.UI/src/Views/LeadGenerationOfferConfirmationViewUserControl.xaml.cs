/*
 * Loads the confirmation view's markup and passes its got-it button click on to whichever view
 * model is bound as DataContext. All other behaviour comes from markup bindings.
 */
using System.Windows;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The lead generation offer confirmation view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "LeadGenerationOfferConfirmationView")]
    public partial class LeadGenerationOfferConfirmationViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public LeadGenerationOfferConfirmationViewUserControl()
        {
            // Must run before any click can arrive, because it hooks the markup's button to the
            // handler below.
            InitializeComponent();
        }

        /// <summary>
        /// Re-read from DataContext on every access, so a swapped view model is picked up. It is
        /// null when the DataContext is null or of another type.
        /// </summary>
        private LeadGenerationOfferConfirmationViewModel Model => DataContext as LeadGenerationOfferConfirmationViewModel;

        private void ProcessOnGotItButtonClicked(object sender, RoutedEventArgs e)
        {
            // Does nothing when no matching model is bound.
            Model?.ProcessOnGotItButtonClicked();
        }
    }
}
