using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The return view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "ReturnView")]
    public partial class ReturnViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public ReturnViewUserControl()
        {
            InitializeComponent();
        }
    }
}
