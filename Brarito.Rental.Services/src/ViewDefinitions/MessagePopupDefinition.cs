/*
 * Registers message_popup_view on MessagePopupViewUserControl and pauses the timer named
 * idle_timer while the popup is shown. The timer is stopped before the popup is configured and
 * resumed only after it has been left.
 */
using System;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;
using Brarito.Rental.Services.Logic;

namespace Brarito.Rental.Services.ViewDefinitions
{
  [ViewDefinition(ViewName = "message_popup_view")]
  public class MessagePopupDefinition : BaseViewDefinition, IViewDefinition
  {
    public MessagePopupDefinition()
    {
      this.ViewName = "message_popup_view";
      this.ActiveFlag = true;
      this.ControlName = "MessagePopupViewUserControl";
      this.Clear = false;
      this.OnEnter = (Action<IViewFrameInstance>) (viewFrameInstance =>
      {
        OrchestrationService.StopIdleTimer("idle_timer");
        // This direct cast needs a non-null frame whose Parameter is a
        // ShowMessagePopupViewParameter or null; any other type throws InvalidCastException.
        Brarito.Rental.Services.Controllers.MessagePopupViewController.ConfigureMessagePopupView((ShowMessagePopupViewParameter) viewFrameInstance.Parameter);
      });
      this.OnLeave = (Action<IViewFrameInstance>) (viewFrameInstance =>
      {
        Brarito.Rental.Services.Controllers.MessagePopupViewController.LeaveMessagePopupView(viewFrameInstance);
        OrchestrationService.ResumeIdleTimer("idle_timer");
      });
    }
  }
}
