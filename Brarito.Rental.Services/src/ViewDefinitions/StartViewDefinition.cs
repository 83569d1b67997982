/*
 * Registers the start view, marked IsStartOverView with Clear true. It configures the view on
 * entry and hands the frame instance to the controller on leave.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Services.ViewDefinitions
{
    [ViewDefinition(ViewName = "start_view")]
    public class StartViewDefinition : BaseViewDefinition
    {
      public StartViewDefinition()
      {
        // Matches the ViewName given in the attribute above.
        ViewName = "start_view";
        ActiveFlag = true;
        IsStartOverView = true;
        ControlName = "StartView";
        Clear = true;
        OnEnter = viewFrameInstance => StartViewController.ConfigureStartView();
        OnLeave = viewFrameInstance => StartViewController.LeaveStartView(viewFrameInstance);
      }
    }
}
