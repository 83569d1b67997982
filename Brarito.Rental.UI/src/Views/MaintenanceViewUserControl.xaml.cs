using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The maintenance view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "MaintenanceView")]
    public partial class MaintenanceViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public MaintenanceViewUserControl()
        {
            InitializeComponent();
        }
    }
}
