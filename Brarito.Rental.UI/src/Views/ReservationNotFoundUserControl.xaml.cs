/*
 * A themed view shown when a reservation is not found. Speech and the OK button are passed to the
 * ReservationNotFoundViewModel held in the DataContext.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;
using System.Windows.Input;

namespace Brarito.Rental.UI.Views
{
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "ReservationNotFoundView")]
    public partial class ReservationNotFoundUserControl : TextToSpeechUserControl, IWPFActor
    {
        public ReservationNotFoundUserControl()
        {
            InitializeComponent();
        }

        public override ISpeechControl GetSpeechControl()
        {
            // Returns null when the DataContext is not a ReservationNotFoundViewModel.
            return Model?.OnGetSpeechControl();
        }

        private ReservationNotFoundViewModel Model => DataContext as ReservationNotFoundViewModel;

        private void OkCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Model?.ProcessOkButtonClick();
            // Runs after the model's handler, whether or not a model is present.
            HandleWPFHit();
        }
    }
}
