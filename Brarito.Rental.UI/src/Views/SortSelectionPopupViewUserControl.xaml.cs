/*
 * Code-behind of the sort popup that passes the apply and cancel button events to the
 * SortSelectionPopupViewModel in the DataContext. It does not override GetSpeechControl.
 */
using System.Windows;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The sort selection popup view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "SortSelectionPopupView")]
    public partial class SortSelectionPopupViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public SortSelectionPopupViewUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This is null for any other DataContext, and both handlers then drop the press without
        /// error.
        /// </summary>
        private SortSelectionPopupViewModel Model => DataContext as SortSelectionPopupViewModel;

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
