/*
 * Registers the sweepstakes confirmation view and routes both entry and leave to
 * SimpleViewController. Clear is left at the base default.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.Services.ViewDefinitions
{
    [ViewDefinition(ViewName = "sony_sweepstakes_confirmation_view")]
    public class SonySweepstakesConfirmationViewDefinition : BaseViewDefinition
    {
        public SonySweepstakesConfirmationViewDefinition()
        {
            ViewName = "sony_sweepstakes_confirmation_view";
            ActiveFlag = true;
            ControlName = "SonySweepstakesConfirmationView";
            // Entry gets a typed info object, which is null when the frame is null or carries
            // another type.
            OnEnter = viewFrameInstance => SimpleViewController.ConfigureSonySweepstakesConfirmationView(viewFrameInstance?.Parameter as SonySweepstakesConfirmationViewInfo);
            // Leave receives the whole frame instance rather than its cast parameter, so the
            // controller reads it itself.
            OnLeave = viewFrameInstance => SimpleViewController.OnLeaveSonySweepstakesConfirmationView(viewFrameInstance);
        }
    }
}
