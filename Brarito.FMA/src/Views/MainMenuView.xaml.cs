using Brarito.KioskEngine.ComponentModel;

namespace Brarito.FMA.Views
{
    /// <summary>
    /// The field maintenance menu: its model (MainMenuViewModel) is the data context.
    /// </summary>
    [ThemedControl(ThemeName = Constants.ThemeNames.BraritoClassic, ControlName = Constants.ControlNames.MainMenuView)]
    public partial class MainMenuView
    {
        public MainMenuView()
        {
            InitializeComponent();
        }
    }
}
