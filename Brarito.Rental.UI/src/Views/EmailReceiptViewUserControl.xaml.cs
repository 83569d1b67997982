/*
 * The email receipt view uses a SimpleModel in its DataContext only to obtain the speech control
 * for text-to-speech.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The email receipt view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "EmailReceiptView")]
    public partial class EmailReceiptViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public EmailReceiptViewUserControl()
        {
            InitializeComponent();
        }

        private SimpleModel Model => DataContext as SimpleModel;

        /// <summary>
        /// Gets the speech control from the model's ProcessGetSpeechControl delegate, or null if
        /// the DataContext is not a SimpleModel or no delegate is set.
        /// </summary>
        public override ISpeechControl GetSpeechControl()
        {
            return Model?.ProcessGetSpeechControl?.Invoke();
        }
    }
}
