/*
 * Registers help_document_view on HelpViewUserControl and routes its entry and exit to
 * HelpViewController. On entry, the frame's parameter is handed over as
 * HelpViewControllerParameters.
 */
using System;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Services.ViewDefinitions
{
  [ViewDefinition(ViewName = "help_document_view")]
  public class HelpViewDefinition : BaseViewDefinition, IViewDefinition
  {
    public HelpViewDefinition()
    {
      this.ViewName = "help_document_view";
      this.ActiveFlag = true;
      this.ControlName = "HelpViewUserControl";
      this.Clear = true;
      // ConfigureHelpView receives null when the frame is null or when its parameter has another
      // type, because the as cast does not throw.
      this.OnEnter = (Action<IViewFrameInstance>) (viewFrameInstance => Brarito.Rental.Services.Controllers.HelpViewController.ConfigureHelpView((viewFrameInstance != null ? viewFrameInstance.Parameter : (object) null) as HelpViewControllerParameters));
      this.OnLeave = (Action<IViewFrameInstance>) (viewFrameInstance => Brarito.Rental.Services.Controllers.HelpViewController.LeaveHelpView());
    }
  }
}
