using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The general message view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "GeneralMessageView")]
    public partial class GeneralMessageViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public GeneralMessageViewUserControl()
        {
            InitializeComponent();
        }
    }
}
