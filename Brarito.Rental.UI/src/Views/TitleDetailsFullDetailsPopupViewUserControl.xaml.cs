/*
 * Code-behind of the full details popup. It passes its close button event to the
 * TitleDetailsFullDetailsPopupViewModel in the DataContext and does not override the speech
 * control.
 */
using System.Windows;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The title details full details popup view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "TitleDetailsFullDetailsPopupView")]
    public partial class TitleDetailsFullDetailsPopupViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public TitleDetailsFullDetailsPopupViewUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This is null for any other DataContext, and the close press is then dropped without
        /// error.
        /// </summary>
        private TitleDetailsFullDetailsPopupViewModel Model => DataContext as TitleDetailsFullDetailsPopupViewModel;

        private void ProcessOnFullDetailsCloseButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessOnFullDetailsCloseButtonClicked();
        }
    }
}
