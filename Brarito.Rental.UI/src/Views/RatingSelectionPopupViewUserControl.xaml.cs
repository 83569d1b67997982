/*
 * Loads the rating selection popup markup and relays its apply and cancel clicks to the bound view
 * model. It does not override the speech-control request.
 */
using System.Windows;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The rating selection popup view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "RatingSelectionPopupView")]
    public partial class RatingSelectionPopupViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public RatingSelectionPopupViewUserControl()
        {
            // Hooks the apply and cancel handlers below to the markup's buttons, so it must run
            // before any click.
            InitializeComponent();
        }

        /// <summary>
        /// Read on each click, so both handlers do nothing while the DataContext is null or of
        /// another type.
        /// </summary>
        private RatingSelectionPopupViewModel Model => DataContext as RatingSelectionPopupViewModel;

        private void ProcessOnApplyButtonClicked(object sender, RoutedEventArgs e)
        {
            // Only relays the click; the model applies the choice.
            Model?.ProcessOnApplyButtonClicked();
        }

        private void ProcessOnCancelButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessOnCancelButtonClicked();
        }
    }
}
