using Brarito.KioskEngine.Environment;

namespace Brarito.Rental.Services.ViewDefinitions
{
    /// <summary>
    /// The staff control panel (016's ControlPanelViewUserControl), shown once the login succeeds; the control
    /// sets itself up.
    /// </summary>
    [ViewDefinition(ViewName = "control_panel_view")]
    public class ControlPanelViewDefinition : BaseViewDefinition
    {
        public ControlPanelViewDefinition()
        {
            ViewName = "control_panel_view";
            ActiveFlag = true;
            ControlName = "ControlPanelViewUserControl";
        }
    }
}
