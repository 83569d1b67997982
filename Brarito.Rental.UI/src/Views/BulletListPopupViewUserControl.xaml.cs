using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The bullet list popup view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "BulletListPopupView")]
    public partial class BulletListPopupViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public BulletListPopupViewUserControl()
        {
            InitializeComponent();
        }
    }
}
