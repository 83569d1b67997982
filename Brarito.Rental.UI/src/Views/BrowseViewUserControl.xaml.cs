/*
 * Connects the browse view to the BrowseViewModel in its DataContext: each button handler forwards
 * its click to the model method of the same name, and GetSpeechControl passes along whatever
 * speech control the model's delegate returns. The view itself keeps no state.
 */
using System.Windows;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The browse view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "BrowseView")]
    public partial class BrowseViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public BrowseViewUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Recomputed from DataContext on each access, so a model bound later is used at once; null
        /// when the DataContext is not a BrowseViewModel, and then every handler below does
        /// nothing.
        /// </summary>
        private BrowseViewModel Model => DataContext as BrowseViewModel;

        /// <summary>
        /// Null when there is no model or no OnGetSpeechControl delegate.
        /// </summary>
        public override ISpeechControl GetSpeechControl()
        {
            return Model?.OnGetSpeechControl?.Invoke();
        }

        private void ProcessOnCheckOutButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessOnCheckOutButtonClicked();
        }

        private void ProcessOnSignInButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessOnSignInButtonClicked();
        }

        private void ProcessOnSignOutButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessOnSignOutButtonClicked();
        }

        private void ProcessOnMyPerksButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessOnMyPerksButtonClicked();
        }

        private void ProcessOnToggleTitleFamilyButton1Clicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessOnToggleTitleFamilyButton1Clicked();
        }
    }
}
