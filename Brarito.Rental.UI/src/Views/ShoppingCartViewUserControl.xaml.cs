/*
 * Code-behind of the cart view. Each private handler ignores its sender and event arguments and
 * calls the method of the same name on the ShoppingCartViewModel in the DataContext.
 * GetSpeechControl asks that model's delegate for the control that text-to-speech should use.
 * Nothing is cached here: the model is looked up on every call, so replacing the DataContext
 * redirects later events at once. While the DataContext is not a ShoppingCartViewModel, every
 * handler does nothing.
 */
using System.Windows;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The shopping cart view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "ShoppingCartView")]
    public partial class ShoppingCartViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public ShoppingCartViewUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The cast uses "as" rather than a hard cast. A missing or different DataContext therefore
        /// gives null instead of an InvalidCastException.
        /// </summary>
        private ShoppingCartViewModel Model => DataContext as ShoppingCartViewModel;

        public override ISpeechControl GetSpeechControl()
        {
            // Returns null, without throwing, both when there is no model and when the model's
            // OnGetSpeechControl delegate is unset.
            return Model?.OnGetSpeechControl?.Invoke();
        }

        private void ProcessOnAddMovieButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessOnAddMovieButtonClicked();
        }

        private void ProcessOnBackButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessOnBackButtonClicked();
        }

        private void ProcessOnLoaded(object sender, RoutedEventArgs e)
        {
            // If the DataContext is not yet a ShoppingCartViewModel when this handler runs, the
            // model's ProcessOnLoaded call is skipped and is not retried later.
            Model?.ProcessOnLoaded();
        }

        private void ProcessOnPayButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessOnPayButtonClicked();
        }

        private void ProcessOnPointsBalanceInfoButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessOnPointsBalanceInfoButtonClicked();
        }

        private void ProcessOnPromoCodeButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessOnPromoCodeButtonClicked();
        }

        private void ProcessOnScanBraritoPlusQRCodeButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessOnScanBraritoPlusQRCodeButtonClicked();
        }

        private void ProcessOnSignInButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessOnSignInButtonClicked();
        }

        private void ProcessOnTermsAndPrivacyButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessOnTermsAndPrivacyButtonClicked();
        }

        private void ProcessOnUpdateBagButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessOnUpdateBagButtonClicked();
        }

        private void ProcessOnUsePointsButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessOnUsePointsButtonClicked();
        }

        private void ProcessOnViewBraritoPlusOfferButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessOnViewBraritoPlusOfferButtonClicked();
        }
    }
}
