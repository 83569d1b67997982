/*
 * Loads the please wait message markup and returns the speech control that a delegate on the bound
 * view model supplies.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The please wait message view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "PleaseWaitMessageView")]
    public partial class PleaseWaitMessageViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public PleaseWaitMessageViewUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Re-read from DataContext each time; null when none is bound or the type differs.
        /// </summary>
        private PleaseWaitMessageViewModel Model => DataContext as PleaseWaitMessageViewModel;

        public override ISpeechControl GetSpeechControl()
        {
            // Returns null if the model is missing or has not set its delegate.
            return Model?.OnGetSpeechControl?.Invoke();
        }
    }
}
