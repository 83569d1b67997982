using System;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Services.ViewDefinitions
{
  /// <summary>
  /// Help from the welcome view: the help document control and controller over the welcome view, whose back
  /// button goes back to it.
  /// </summary>
  [ViewDefinition(ViewName = "help_view")]
  public class WelcomeHelpViewDefinition : BaseViewDefinition, IViewDefinition
  {
    public WelcomeHelpViewDefinition()
    {
      this.ViewName = "help_view";
      this.ActiveFlag = true;
      this.ControlName = "HelpViewUserControl";
      this.Clear = false;
      this.OnEnter = (Action<IViewFrameInstance>) (viewFrameInstance => HelpViewController.ConfigureHelpView(new HelpViewControllerParameters { GoBackAction = () => OrchestrationService.ViewGoBackSafe("go_back", false) }));
      this.OnLeave = (Action<IViewFrameInstance>) (viewFrameInstance => HelpViewController.LeaveHelpView());
    }
  }
}
