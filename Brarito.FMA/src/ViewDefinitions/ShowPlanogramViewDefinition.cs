/*
 * Registers the planogram document view, configuring it on entry and calling LeaveView on exit so
 * the XPS package opened on entry is closed.
 */
using Brarito.FMA.Controllers;
using Brarito.FMA.Views;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;

namespace Brarito.FMA.ViewDefinitions
{
    [ViewDefinition(ViewName = Constants.ViewNames.ShowPlanogramView)]
    public class ShowPlanogramViewDefinition : BaseViewDefinition
    {
        public ShowPlanogramViewDefinition()
        {
            this.ViewName = Constants.ViewNames.ShowPlanogramView;
            this.ActiveFlag = true;
            // Clear is not set here, unlike the other two FMA views.
            this.ControlName = Constants.ControlNames.ShowPlanogramView;

            this.OnEnter = viewFrameInstance =>
            {
                ShowPlanogramViewController.ConfigureView();
            };
            this.OnLeave = viewFrameInstance => ShowPlanogramViewController.LeaveView();
        }
    }
}
