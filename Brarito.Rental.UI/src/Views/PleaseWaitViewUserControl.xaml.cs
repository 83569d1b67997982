using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The please wait view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "PleaseWaitView")]
    public partial class PleaseWaitViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public PleaseWaitViewUserControl()
        {
            InitializeComponent();
        }
    }
}
