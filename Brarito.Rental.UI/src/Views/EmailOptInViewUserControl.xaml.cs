/*
 * Forwards the yes and no thanks clicks of the email opt in view to the EmailOptInViewModel in its
 * DataContext.
 */
using System.Windows;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The email opt in view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "EmailOptInView")]
    public partial class EmailOptInViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public EmailOptInViewUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Cast rather than stored, so each click uses the current DataContext; when it is not an
        /// EmailOptInViewModel both clicks are ignored.
        /// </summary>
        private EmailOptInViewModel Model => DataContext as EmailOptInViewModel;

        private void ProcessOnYesButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessOnYesButtonClicked();
        }

        private void ProcessOnNoThanksButtonClicked(object sender, RoutedEventArgs e)
        {
            Model?.ProcessOnNoThanksButtonClicked();
        }
    }
}
