/*
 * Loads the return visit promo markup and relays its close and use-now clicks to the bound view
 * model. It does not override the speech-control request.
 */
using System.Windows;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The return visit promo offer view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "ReturnVisitPromoOfferView")]
    public partial class ReturnVisitPromoOfferViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public ReturnVisitPromoOfferViewUserControl()
        {
            // Hooks the close and use-now handlers below to the markup's buttons, so it must run
            // before any click.
            InitializeComponent();
        }

        /// <summary>
        /// Cast on each access; both handlers do nothing when the DataContext is null or another
        /// type.
        /// </summary>
        private ReturnVisitPromoOfferViewModel Model => DataContext as ReturnVisitPromoOfferViewModel;

        private void CloseButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.CloseButtonClicked();
        }

        private void UseNowButtonClicked(object sender, RoutedEventArgs e)
        {
            // Only relays the click; the model acts on the offer.
            Model?.UseNowButtonClicked();
        }
    }
}
