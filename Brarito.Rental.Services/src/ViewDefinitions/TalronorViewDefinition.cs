/*
 * Registers talronor_view with the TalronorView control and hands its entry and exit to
 * TalronorViewController.
 */
namespace Brarito.Rental.Services.ViewDefinitions
{
    using Brarito.KioskEngine.ComponentModel;
    using Brarito.KioskEngine.Environment;
    using Brarito.Rental.Services.Controllers;
    using System;

    [ViewDefinition(ViewName = "talronor_view")]
    public class TalronorViewDefinition : BaseViewDefinition, IViewDefinition
    {
        public TalronorViewDefinition()
        {
            this.ViewName = "talronor_view";
            this.ActiveFlag = true;
            this.ControlName = "TalronorView";
            // Entry ignores the frame and its parameter; only the leave handler receives the frame
            // instance.
            this.OnEnter = (Action<IViewFrameInstance>) (viewFrameInstance => TalronorViewController.ConfigureTalronorView());
            this.OnLeave = (Action<IViewFrameInstance>) (viewFrameInstance => TalronorViewController.LeaveTalronorView(viewFrameInstance));
        }
    }
}
