/*
 * Hands the close button's click to the BraritoPlusInfoPopupViewModel bound as DataContext, and
 * keeps no state of its own.
 */
using System.Windows;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The brarito plus info popup view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "BraritoPlusInfoPopupView")]
    public partial class BraritoPlusInfoPopupViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public BraritoPlusInfoPopupViewUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Read on each use, so it follows the current DataContext; null when nothing or another
        /// type is bound, and the click is then ignored.
        /// </summary>
        private BraritoPlusInfoPopupViewModel Model => DataContext as BraritoPlusInfoPopupViewModel;

        private void CloseButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.CloseButtonClicked();
        }
    }
}
