/*
 * Code-behind of the sweepstakes confirmation view. Its DataContext is a plain SimpleModel rather
 * than a view-specific model. Its only behaviour is handing the control from that model's
 * ProcessGetSpeechControl delegate to the base class.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The sony sweepstakes confirmation view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "SonySweepstakesConfirmationView")]
    public partial class SonySweepstakesConfirmationViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public SonySweepstakesConfirmationViewUserControl()
        {
            InitializeComponent();
        }

        private SimpleModel Model => DataContext as SimpleModel;

        public override ISpeechControl GetSpeechControl()
        {
            // Returns null when there is no SimpleModel or when its delegate is unset.
            return Model?.ProcessGetSpeechControl?.Invoke();
        }
    }
}
