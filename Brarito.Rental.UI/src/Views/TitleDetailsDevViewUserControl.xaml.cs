/*
 * Code-behind of the title details dev view. Six private handlers pass the close, Blu-ray, DVD,
 * title rollup, digital and 4K UHD button events to the TitleDetailDevModel in the DataContext. It
 * supplies no speech control and keeps no state.
 */
using System.Windows;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The title details dev view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "TitleDetailsDevView")]
    public partial class TitleDetailsDevViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public TitleDetailsDevViewUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The expected type is TitleDetailDevModel. Any other DataContext gives null here, which
        /// silences all six handlers.
        /// </summary>
        private TitleDetailDevModel Model => DataContext as TitleDetailDevModel;

        private void CloseButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.CloseButtonClicked();
        }

        private void BlurayButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.BlurayButtonClicked();
        }

        private void DvdButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.DvdButtonClicked();
        }

        private void TitleRollupButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.TitleRollupButtonClicked();
        }

        private void DigitalButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.DigitalButtonClicked();
        }

        private void FourKUhdButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.FourKUhdButtonClicked();
        }
    }
}
