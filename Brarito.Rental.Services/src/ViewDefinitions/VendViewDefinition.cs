/*
 * Registers vend_view with the VendView control. VendViewController configures it on entry without
 * any parameter and receives the frame when the view is left.
 */
namespace Brarito.Rental.Services.ViewDefinitions
{
    using Brarito.KioskEngine.ComponentModel;
    using Brarito.KioskEngine.Environment;
    using Brarito.Rental.Services.Controllers;
    using System;

    [ViewDefinition(ViewName = "vend_view")]
    public class VendViewDefinition : BaseViewDefinition, IViewDefinition
    {
        public VendViewDefinition()
        {
            this.ViewName = "vend_view";
            // Clear is not assigned here, unlike the title detail definitions.
            this.ActiveFlag = true;
            this.ControlName = "VendView";
            this.OnEnter = (Action<IViewFrameInstance>) (viewFrameInstance => VendViewController.ConfigureVendView());
            this.OnLeave = (Action<IViewFrameInstance>) (viewFrameInstance => VendViewController.LeaveVendView(viewFrameInstance));
        }
    }
}
