/*
 * Loads the promo offer browse markup and answers the speech request by invoking a delegate on the
 * bound view model.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The promo offer browse view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "PromoOfferBrowseView")]
    public partial class PromoOfferBrowseViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public PromoOfferBrowseViewUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Not cached: a null or differently typed DataContext makes this null on each access.
        /// </summary>
        private PromoOfferBrowseViewModel Model => DataContext as PromoOfferBrowseViewModel;

        public override ISpeechControl GetSpeechControl()
        {
            // Gives null when no matching model or delegate is present.
            return Model?.OnGetSpeechControl?.Invoke();
        }
    }
}
