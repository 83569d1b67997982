using Brarito.KioskEngine.ComponentModel;

namespace Brarito.FMA.Views
{
    /// <summary>
    /// A message with a continue button: its model (PopupMessageViewModel) is the data context.
    /// </summary>
    [ThemedControl(ThemeName = Constants.ThemeNames.BraritoClassic, ControlName = Constants.ControlNames.FmaPopupMessageView)]
    public partial class FmaPopupMessageView
    {
        public FmaPopupMessageView()
        {
            InitializeComponent();
        }
    }
}
