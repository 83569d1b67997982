/*
 * Code-behind of the watch options popup. It passes the close and see-full-details button events
 * to the TitleDetailsWatchOptionsPopupViewModel in the DataContext. What either press does is
 * decided entirely by that model.
 */
using System.Windows;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The title details watch options popup view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "TitleDetailsWatchOptionsPopupView")]
    public partial class TitleDetailsWatchOptionsPopupViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public TitleDetailsWatchOptionsPopupViewUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This is null when the DataContext is unset or of another type, and both presses are then
        /// dropped without error.
        /// </summary>
        private TitleDetailsWatchOptionsPopupViewModel Model => DataContext as TitleDetailsWatchOptionsPopupViewModel;

        private void ProcessOnWatchOptionsCloseButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessOnWatchOptionsCloseButtonClicked();
        }

        private void ProcessOnWatchOptionsSeeFullDetailsButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessOnWatchOptionsSeeFullDetailsButtonClicked();
        }
    }
}
