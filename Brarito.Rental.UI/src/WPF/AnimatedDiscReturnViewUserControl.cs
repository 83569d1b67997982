using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.WPF
{
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "AnimatedDiscReturnViewUserControl")]
    public class AnimatedDiscReturnViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        /// <summary>
        /// How long the animation shows before the view times out, in milliseconds.
        /// </summary>
        public int Timeout { get; set; }

        public override ISpeechControl GetSpeechControl()
        {
            return (DataContext as AnimatedDiscReturnViewModel)?.OnGetSpeechControl?.Invoke();
        }
    }
}
