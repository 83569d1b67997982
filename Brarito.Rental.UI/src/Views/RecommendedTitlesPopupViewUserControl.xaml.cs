/*
 * Loads the recommended titles popup markup and relays three clicks to the bound view model:
 * cancel, pickup and how points work. It also returns the speech control that the model's delegate
 * supplies.
 */
using System.Windows;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The recommended titles popup view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "RecommendedTitlesPopupView")]
    public partial class RecommendedTitlesPopupViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public RecommendedTitlesPopupViewUserControl()
        {
            // Wires the three click handlers below to the markup's buttons, so it must run before
            // any click arrives.
            InitializeComponent();
        }

        /// <summary>
        /// Looked up afresh on every access, so a null or other-typed DataContext turns each
        /// handler into a no-op and the speech request into null.
        /// </summary>
        private RecommendedTitlesPopupViewModel Model => DataContext as RecommendedTitlesPopupViewModel;

        public override ISpeechControl GetSpeechControl()
        {
            return Model?.OnGetSpeechControl?.Invoke();
        }

        private void ProcessOnCancelButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessOnCancelButtonClicked();
        }

        private void ProcessOnPickupButtonClicked(object sender, RoutedEventArgs e)
        {
            // Only relays the click; the model handles the pickup.
            Model?.ProcessOnPickupButtonClicked();
        }

        private void ProcessOnHowPointsWorkButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessOnHowPointsWorkButtonClicked();
        }
    }
}
