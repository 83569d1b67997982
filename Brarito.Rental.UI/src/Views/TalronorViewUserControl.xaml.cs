/*
 * Code-behind of the Talronor view. Its only behaviour is returning the speech control produced by
 * the TalronorViewModel's ProcessGetSpeechControl delegate.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The talronor view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "TalronorView")]
    public partial class TalronorViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public TalronorViewUserControl()
        {
            InitializeComponent();
        }

        private TalronorViewModel Model => DataContext as TalronorViewModel;

        public override ISpeechControl GetSpeechControl()
        {
            // Returns null when the DataContext is not a TalronorViewModel or when the delegate is
            // unset. This view has no button handlers.
            return Model?.ProcessGetSpeechControl?.Invoke();
        }
    }
}
