using Brarito.KioskEngine.ComponentModel;

namespace Brarito.FMA.Views
{
    /// <summary>
    /// The planogram list: its model (SelectPlanogramViewModel) is the data context.
    /// </summary>
    [ThemedControl(ThemeName = Constants.ThemeNames.BraritoClassic, ControlName = Constants.ControlNames.SelectPlanogramView)]
    public partial class SelectPlanogramView
    {
        public SelectPlanogramView()
        {
            InitializeComponent();
        }
    }
}
