using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.WPF
{
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "AnimatedDiscReturnViewUserControl")]
    public class AnimatedDiscReturnViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public override ISpeechControl GetSpeechControl()
        {
            return (DataContext as AnimatedDiscReturnViewModel)?.OnGetSpeechControl?.Invoke();
        }
    }
}
