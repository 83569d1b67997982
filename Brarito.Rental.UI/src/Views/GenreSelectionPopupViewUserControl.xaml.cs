/*
 * Passes the apply and cancel clicks of the genre selection popup to the
 * GenreSelectionPopupViewModel in its DataContext; the view holds no selection state itself.
 */
using System.Windows;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The genre selection popup view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "GenreSelectionPopupView")]
    public partial class GenreSelectionPopupViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public GenreSelectionPopupViewUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null when the DataContext is not a GenreSelectionPopupViewModel, in which case both
        /// clicks are dropped.
        /// </summary>
        private GenreSelectionPopupViewModel Model => DataContext as GenreSelectionPopupViewModel;

        /// <summary>
        /// Forwards the apply click; nothing here reads the chosen genres.
        /// </summary>
        private void ProcessOnApplyButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessOnApplyButtonClicked();
        }

        private void ProcessOnCancelButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessOnCancelButtonClicked();
        }
    }
}
