/*
 * Registers the planogram picker view with its control name and configures it through
 * SelectPlanogramViewController on each entry. Unlike the popup view, it sets Clear to true.
 */
using Brarito.FMA.Controllers;
using Brarito.FMA.Views;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Model;
using System.Windows;

namespace Brarito.FMA.ViewDefinitions
{
    [ViewDefinition(ViewName = Constants.ViewNames.SelectPlanogramView)]
    public class SelectPlanogramViewDefinition : BaseViewDefinition
    {
        public SelectPlanogramViewDefinition()
        {
            this.ViewName = Constants.ViewNames.SelectPlanogramView;
            this.ActiveFlag = true;
            this.ControlName = Constants.ControlNames.SelectPlanogramView;
            this.Clear = true;

            this.OnEnter = viewFrameInstance =>
            {
                // No frame parameter is read; the controller loads everything it needs itself.
                SelectPlanogramViewController.ConfigureView();
            };
        }
    }
}
