/*
 * Loads the multi disc vend markup and returns the bound model's speech control. It relays the
 * okay button click to that model.
 */
using System.Windows;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The multi disc vend view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "MultiDiscVendView")]
    public partial class MultiDiscVendViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public MultiDiscVendViewUserControl()
        {
            // Hooks the okay button in the markup to the handler below, so it must run before any
            // click.
            InitializeComponent();
        }

        /// <summary>
        /// Read on every access, so a null or different DataContext makes both the speech request
        /// and the click do nothing.
        /// </summary>
        private MultiDiscVendViewModel Model => DataContext as MultiDiscVendViewModel;

        public override ISpeechControl GetSpeechControl()
        {
            return Model?.OnGetSpeechControl?.Invoke();
        }

        private void ProcessOkayButtonClick(object sender, RoutedEventArgs e)
        {
            Model?.ProcessOkayButtonClick();
        }
    }
}
