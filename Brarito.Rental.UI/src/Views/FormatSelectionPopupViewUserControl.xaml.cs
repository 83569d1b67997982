/*
 * Relays the cancel, purchase and digital code info buttons of the format selection popup to the
 * FormatSelectionPopupViewModel in its DataContext, and gives text-to-speech the speech control
 * that model returns.
 */
using System.Windows;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The format selection popup view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "FormatSelectionPopupView")]
    public partial class FormatSelectionPopupViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public FormatSelectionPopupViewUserControl()
        {
            InitializeComponent();
        }

        private FormatSelectionPopupViewModel Model => DataContext as FormatSelectionPopupViewModel;

        /// <summary>
        /// Null unless the DataContext is a FormatSelectionPopupViewModel with OnGetSpeechControl
        /// set.
        /// </summary>
        public override ISpeechControl GetSpeechControl()
        {
            return Model?.OnGetSpeechControl?.Invoke();
        }

        /// <summary>
        /// With no model bound this and the other handlers do nothing.
        /// </summary>
        private void ProcessCancelButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessCancelButtonClicked();
        }

        /// <summary>
        /// Only forwards the click; whatever the purchase involves happens in the model.
        /// </summary>
        private void ProcessPurchaseButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessPurchaseButtonClicked();
        }

        private void ProcessDigitalCodeInfoButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessDigitalCodeInfoButtonClicked();
        }
    }
}
