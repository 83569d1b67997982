/*
 * Code-behind that passes the OK and add-movie button events, and the request for a speech
 * control, to the ShoppingCartUpdateADAViewModel in the DataContext. It keeps no state of its own
 * and reads the DataContext again on every call.
 */
using System.Windows;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The shopping cart update ada view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "ShoppingCartUpdateADAView")]
    public partial class ShoppingCartUpdateADAViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public ShoppingCartUpdateADAViewUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This is null when the DataContext is unset or of another type. The null-conditional
        /// calls below then do nothing instead of throwing.
        /// </summary>
        private ShoppingCartUpdateADAViewModel Model => DataContext as ShoppingCartUpdateADAViewModel;

        public override ISpeechControl GetSpeechControl()
        {
            return Model?.ProcessGetSpeechControl?.Invoke();
        }

        private void ProcessOkButtonPress(object sender, RoutedEventArgs e)
        {
            Model?.ProcessOkButtonPress();
        }

        private void ProcessAddMovieButtonPress(object sender, RoutedEventArgs e)
        {
            Model?.ProcessAddMovieButtonPress();
        }
    }
}
