using System.Windows.Controls;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;

namespace Brarito.Rental.UI.Controls
{
    /// <summary>
    /// A view the text-to-speech service can read out; each view gives its own speech control.
    /// </summary>
    public class TextToSpeechUserControl : UserControl
    {
        public virtual ISpeechControl GetSpeechControl()
        {
            return null;
        }

        /// <summary>
        /// Tells the active scene that the customer touched this view.
        /// </summary>
        protected void HandleWPFHit()
        {
            ServiceLocator.Instance.GetService<IRenderingService>()?.ActiveScene?.PrcoessWPFHit();
        }
    }
}
