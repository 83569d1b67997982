/*
 * Forwards the no, email and QR code clicks of the AVOD lead generation offer view to the methods
 * of the same name on the AvodLeadGenerationOfferViewModel in its DataContext, keeping no state of
 * its own.
 */
using System.Windows;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The avod lead generation offer view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "AvodLeadGenerationOfferView")]
    public partial class AvodLeadGenerationOfferViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public AvodLeadGenerationOfferViewUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Read from DataContext on each access, so a model swapped in later is used at once; null
        /// when another type or nothing is bound.
        /// </summary>
        private AvodLeadGenerationOfferViewModel Model => DataContext as AvodLeadGenerationOfferViewModel;

        /// <summary>
        /// With no model bound this and the other handlers do nothing rather than throw; what
        /// declining means is left to the model.
        /// </summary>
        private void ProcessOnNoButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessOnNoButtonClicked();
        }

        private void ProcessOnEmailButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessOnEmailButtonClicked();
        }

        private void ProcessOnQRCodeButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessOnQRCodeButtonClicked();
        }
    }
}
